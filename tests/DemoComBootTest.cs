// Gabarit DemoCom : l'accueil liste les univers et passe sa vidéo ; un univers (Empty) ouvre son gabarit et le bouton retour ramène à DemoCom.
using UnityEngine;
using Xunit;

public class DemoComBootTest
{
    [Fact]
    public void UniverseOpensItsTemplateAndBackReturns()
    {
        Kiosk.Boot("DemoCom");
        string lHome = Engine.Dump();
        foreach (string lName in new[] { "Borne vide", "Borne portrait Évlalin", "Département", "Station Jalrobex" })
            Assert.Contains("\"" + lName + "\"", lHome);

        Assert.True(Engine.Click(GameObject.Find("DemoComCanvas(Clone)/Universes/Empty")));
        Assert.True(Player.RunBoot(20000, false));
        Assert.IsType<EmptyApp>(BaseApplication.GetInstance());
        Assert.NotNull(GameObject.Find("Empty"));

        Assert.True(Engine.Click(GameObject.Find("BackCanvas(Clone)/Back")));
        Assert.True(Player.RunBoot(20000, false));
        Assert.IsType<DemoComApp>(BaseApplication.GetInstance());
        Assert.Null(GameObject.Find("BackCanvas(Clone)"));
        Assert.Contains("\"Borne vide\"", Engine.Dump());
        Assert.False(DataDownloader.ignoreDownload);
        Assert.Empty(Engine.Errors.FindAll(e => !e.StartsWith("Fail with creation of 3D object"))); // la ruine sans modèle d'Empty
    }

    [Fact]
    public void DemoComHomePlaysItsVideo()
    {
        Kiosk.Boot("DemoCom");
        Assert.Contains("Video | texture: | video DemoCom.mp4 (playing)", Engine.Dump());
        var lVideo = GameObject.Find("DemoComCanvas(Clone)/Evlarel/Video").GetComponent<UnityEngine.Video.VideoPlayer>();
        Assert.Equal(500, lVideo.targetTexture.width);
        Assert.Same(lVideo.targetTexture, lVideo.GetComponent<UnityEngine.UI.RawImage>().texture);
    }
}
