// Gabarit DemoCom : l'accueil liste les univers et passe sa vidéo ; un univers (Empty) ouvre son gabarit et le bouton retour ramène à DemoCom ;
// les univers sont en français seulement (Station Jalrobex).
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
        // The boot must finish within the 20000 bound.
        Assert.True(Player.RunBoot(20000, false));
        Assert.IsType<EmptyApp>(BaseApplication.GetInstance());
        Assert.NotNull(GameObject.Find("Empty"));

        Assert.True(Engine.Click(GameObject.Find("BackCanvas(Clone)/Back")));
        Assert.True(Player.RunBoot(20000, false));
        Assert.IsType<DemoComApp>(BaseApplication.GetInstance());
        // Once back on DemoCom, the back button canvas is gone.
        Assert.Null(GameObject.Find("BackCanvas(Clone)"));
        Assert.Contains("\"Borne vide\"", Engine.Dump());
        // A round trip through a universe leaves ignoreDownload false.
        Assert.False(DataDownloader.ignoreDownload);

        // Station Jalrobex, en français seulement (sans sélecteur de langue) : sa liste, une fiche, Start
        const string lJalrobex = "JalrobexCanvas(Clone)";
        Assert.True(Engine.Click(GameObject.Find("DemoComCanvas(Clone)/Universes/Jalrobex")));
        Assert.True(Player.RunBoot(20000, false));
        // A single language means no language selector.
        Assert.Null(GameObject.Find(lJalrobex + "/LanguageSelector"));
        Tap.On(lJalrobex, "Randonnées");
        Tap.On(lJalrobex, "Tour des crêtes");
        Assert.NotNull(Object.FindObjectOfType<FicheRando>());
        Kiosk.Tap(GameObject.Find(lJalrobex + "/Menu/NavigationButtons/HomeButton").transform);
        Kiosk.Tap(GameObject.Find(lJalrobex + "/Home/Start").transform);
        // Start from the home screen leads to the hike list.
        Assert.Equal("/ete/randos", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DemoComHomePlaysItsVideo()
    {
        Kiosk.Boot("DemoCom");
        Assert.Contains("Video | texture: | video DemoCom.mp4 (playing)", Engine.Dump());
        var lVideo = GameObject.Find("DemoComCanvas(Clone)/Evlarel/Video").GetComponent<UnityEngine.Video.VideoPlayer>();
        // The player renders into a 500-wide texture, the same one the RawImage shows.
        Assert.Equal(500, lVideo.targetTexture.width);
        Assert.Same(lVideo.targetTexture, lVideo.GetComponent<UnityEngine.UI.RawImage>().texture);
    }
}
