// Noms des villes (LandmarkModule) sur Empty : groupe "01" (Links, Names), effacement du moins important de deux voisins, seuls les toujours visibles de loin.
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LandmarkTest
{
    // Valeurs écrites dans la texture _Infos du groupe pour Bourg, Hameau (100 m de Bourg, moins important) et Villeneuve (toujours visible)
    static float[] Alphas(GameObject pGroup)
    {
        // lColorsInfo is private and is read by reflection. Pixel i holds town i's alpha in its
        // red channel.
        Texture2D lInfos = (Texture2D)typeof(LandmarksGroup).GetField("lColorsInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pGroup.GetComponent<LandmarksGroup>());
        Color[] lPixels = lInfos.GetPixels();
        return new[] { lPixels[0].r, lPixels[1].r, lPixels[2].r };
    }

    [Fact]
    public void CloseTownsDeclutterByImportance()
    {
        Kiosk.Boot("Empty");
        GameObject lGroup = GameObject.Find("LandmarkModule/01");
        Assert.Equal(12, lGroup.transform.Find("Names").GetComponent<MeshFilter>().mesh.vertices.Length);
        Assert.NotNull(lGroup.transform.Find("Links").GetComponent<MeshRenderer>());
        // At boot Hameau, less important and 100 m from Bourg, is hidden while the other two show.
        Assert.Equal(new[] { 1f, 0f, 1f }, Alphas(lGroup));

        // From 400 up, after 45 frames, only the always-visible town stays shown.
        BaseApplication.GetInstance().CameraMgr.transform.position = new Vector3(0, 400, 0);
        Engine.Run(45);
        Assert.Equal(new[] { 0f, 0f, 1f }, Alphas(lGroup));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MissingCodeIsLoggedAndTheOthersStillShow()
    {
        Kiosk.Boot("Empty");
        string lConfig = Path.GetTempFileName();
        // Code "99" has no file. It is logged and skipped, and "01" is still built as the only
        // child.
        File.WriteAllText(lConfig, "{\"template\":\"Empty\",\"languages\":[\"fr\"],\"drarimex_landmarks\":[\"99\",\"01\"]}");
        ConfigurationManager.ChangeConfiguration(lConfig);
        GameObject lModule = new GameObject("Landmarks");
        lModule.AddComponent<LandmarkModule>().StartCoroutine(lModule.GetComponent<LandmarkModule>().Setup(null));
        Engine.Run(5);
        // The file is deleted only after the frames have run, so Setup has already read it.
        File.Delete(lConfig);
        Assert.Contains("File not found : ", Engine.Errors);
        Assert.Equal(1, lModule.transform.childCount);
        Assert.NotNull(lModule.transform.Find("01/Names"));
    }
}
