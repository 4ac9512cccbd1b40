/*
 * Boots the Empty configuration and checks that its world, camera and touch managers exist and
 * that its data loads. It also checks that the language can be switched to English, with no logged
 * errors.
 */
using UnityEngine;
using Xunit;

public class EmptyBootTest
{
    [Fact]
    public void BootsThePipeline()
    {
        Kiosk.Boot("Empty");
        Assert.NotNull(GameObject.Find("WorldManager").GetComponent<WorldManager_Test>());
        Assert.NotNull(GameObject.Find("CameraManager").GetComponent<Camera>());
        Assert.Same(TouchManager.Instance, GameObject.Find("TouchManager").GetComponent<TouchManager>());
        // Top-level nodes are those whose URL has its only slash at index 0; their French names
        // must come in this order.
        Assert.Equal(new[] { "Lieux", "Activités" }, DataManager.GetInstance().GetAllNode("fr").FindAll(n => n.Url.LastIndexOf('/') == 0).ConvertAll(n => n.Name));
        LanguageManager.GetInstance().SetLanguage("en");
        Assert.Equal("en", LanguageManager.CurrentLanguage);
        Assert.Empty(Engine.Errors);
    }
}
