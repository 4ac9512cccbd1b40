// Popups du gabarit Jalrobex (Patrimoine) : image et texte avec zones cliquables, vidéo ; ouverts par-dessus le canevas principal.
using UnityEngine;
using Xunit;

public class PopupsTest
{
    const string Canvas = "JalrobexCanvas(Clone)";

    static GameObject Popup(string pName) => GameObject.Find(Canvas + "/" + pName + "(Clone)");

    [Fact]
    public void ImageAndTextPopupHotspotsNavigate()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        Tap.On(Canvas, "Carte du lac", 30);
        RectTransform lBackground = (RectTransform)Popup("ImageAndTextPopup").transform.Find("Background");
        Assert.Equal(new Rect(-450, -300, 900, 600), lBackground.rect);
        Assert.Equal(Vector2.zero, lBackground.anchoredPosition);
        Assert.Contains("Description | \"Touchez la chapelle à gauche.\"", Engine.Dump());
        Assert.Equal("/ete/patrimoine", Tap.Url);

        // Une zone vers un identifiant inconnu mène à l'accueil sans erreur, la popup reste jusqu'au toucher hors d'elle ; les onglets naviguent encore.
        Assert.True(Engine.Click(Popup("ImageAndTextPopup").transform.Find("ClickableZone/Fake_phare").gameObject));
        Engine.Run(60);
        Assert.Equal("/", Tap.Url);
        Assert.True(Engine.Click(new Vector2(1800, 100)));
        Engine.Run(2);
        Assert.Null(Popup("ImageAndTextPopup"));
        Tap.On(Canvas, "Patrimoine");
        Assert.Equal("/ete/patrimoine", Tap.Url);

        // La chapelle (sans menu propre) est sélectionnée dans la liste, la popup se ferme.
        Tap.On(Canvas, "Carte du lac", 30);
        Assert.True(Engine.Click(Popup("ImageAndTextPopup").transform.Find("ClickableZone/Fake_chapelle").gameObject));
        Engine.Run(60);
        Assert.Null(Popup("ImageAndTextPopup"));
        Assert.True(Tap.Find(Canvas, "Chapelle Saint-Jean").GetComponent<SimpleMenuItem>().IsSelected);
        Assert.Equal("/ete/patrimoine", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void VideoPopupPlaysThenClosesAtTheEnd()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        Tap.On(Canvas, "Film en grand", 2);
        RectTransform lPlayer = (RectTransform)Popup("VideoPopup").GetComponentInChildren<UIVideoPlayer>().transform;
        Assert.Equal(new Vector2(1280, 720), lPlayer.rect.size);
        Assert.Equal(Vector2.zero, lPlayer.anchoredPosition);
        Assert.Contains("video intro.mp4 (playing)", Engine.Dump());
        Engine.Run(280);
        Assert.NotNull(Popup("VideoPopup"));
        Engine.Run(30);
        Assert.Null(Popup("VideoPopup"));

        Tap.On(Canvas, "Film en grand", 2);
        Assert.True(Engine.Click(new Vector2(1800, 100)));
        Engine.Run(2);
        Assert.Null(Popup("VideoPopup"));
        Assert.Equal("/ete/patrimoine", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StatiquePopupShowsTheGuideInItsZoneAndCloses()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        Tap.On(Canvas, "Guide", 30);
        RectTransform lZone = (RectTransform)Popup("StatiquePopup").transform.Find("HtmlPart");
        Assert.Equal(new Vector2(1600, 900), lZone.rect.size);
        Assert.Equal(new Vector2(160, -90), lZone.anchoredPosition);
        HTMLCreator lPage = Popup("StatiquePopup").GetComponentInChildren<HTMLCreator>();
        Assert.Contains("p(Clone) | \"Bonjour <b>!</b>\\nLac\"", Engine.Dump());
        Assert.Equal("/ete/patrimoine", Tap.Url);
        Assert.True(Engine.Click(lPage.closeButton.gameObject));
        Engine.Run(2);
        Assert.Null(Popup("StatiquePopup"));
        Assert.Empty(Engine.Errors);
    }
}
