// Écran d'attente d'Evlalin (DynamicScreenModule) : par-dessus l'accueil au démarrage, ses images défilent, son bouton le cache,
// et après `timeout` secondes sans toucher le kiosque revient à l'accueil sous l'écran d'attente.
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AttractScreenTest
{
    const string cCanvas = "DynamicScreenCanvas(Clone)";

    /// <summary>
    /// Name of the sprite on the attract screen's display image, or null when it has none; it is
    /// only called while the canvas is shown, since Find would return null otherwise.
    /// </summary>
    static string Shown() => GameObject.Find(cCanvas + "/Background/DisplayImage").GetComponent<Image>().sprite?.name;

    [Fact]
    public void ShownAtBootAndAfterTheTimeout()
    {
        Kiosk.Boot("Evlalin");
        Assert.NotNull(GameObject.Find(cCanvas));
        string lFirst = Shown();
        Assert.True(Engine.RunUntil(() => Shown() != lFirst, 5 * 30 + 2));
        // There are two images, so whichever one shows first, the next one is the other.
        Assert.Equal(lFirst == "attract_1" ? "attract_2" : "attract_1", Shown());

        Kiosk.TapAttractAway();
        Assert.Null(GameObject.Find(cCanvas));
        MenuManager lMenus = BaseApplication.GetInstance().MenuMgr;
        lMenus.NavigateTo("/home/randonnees");
        Engine.Run(30);
        Assert.Equal("/home/randonnees", lMenus.CurrentUrl);
        // Timeout seconds are counted as frames with the same ×30 factor, plus 2; with no touch in
        // that time the attract screen returns and the menu is back at "home".
        Engine.Run((int)ConfigurationManager.Timeout * 30 + 2);
        Assert.NotNull(GameObject.Find(cCanvas));
        Assert.Equal("home", lMenus.CurrentUrl);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MissingMediaIsSkipped()
    {
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        JSONNode lContent = DataManager.GetInstance().GetNode("dynamicScreenData").ContentNode;
        // The middle entry names no image that can be loaded; each image lasts 1 s.
        lContent["images"] = JSON.Parse("[\"attract_1\",\"absente\",\"attract_2\"]");
        lContent["times"] = JSON.Parse("[1,1,1]");
        DynamicScreenModule lModule = new GameObject("DynamicScreenModule").AddComponent<DynamicScreenModule>();
        lModule.StartCoroutine(lModule.Setup(Style.GetStyle("DynamicScreenModule")));
        Engine.Run(2);
        Assert.Equal("attract_1", Shown());
        // One second later the missing entry is skipped: attract_2 follows attract_1 directly, and
        // no error is logged.
        Engine.Run(30 + 2);
        Assert.Equal("attract_2", Shown());
        Assert.Empty(Engine.Errors);
    }
}
