// Popups du gabarit Jalrobex (Patrimoine) : image et texte avec zones cliquables, vidéo, page HTML ; ouverts par-dessus le canevas principal.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopupsTest
{
    const string Canvas = "JalrobexCanvas(Clone)";

    /// <summary>
    /// Popups are created directly under the Jalrobex canvas, so a null Find means the popup is
    /// closed.
    /// </summary>
    static GameObject Popup(string pName) => GameObject.Find(Canvas + "/" + pName + "(Clone)");

    static Text VideoTime => Popup("VideoPopup").GetComponentInChildren<Text>();

    /// <summary>
    /// Cells are addressed as table child row, then row child cell.
    /// </summary>
    static Transform Cell(HTMLCreator pPage, int pRow, int pCol) => pPage.table.transform.GetChild(pRow).GetChild(pCol);

    /// <summary>
    /// Each media in a cell sits inside its own wrapper, one level down.
    /// </summary>
    static RawImage Picture(Transform pCell, int pIndex) => pCell.GetChild(pIndex).GetChild(0).GetComponent<RawImage>();

    // La page du nœud `guide`, changée ou non, comme le visiteur l'ouvre
    static HTMLCreator Guide(string pHtml = null)
    {
        // The HTML is changed on the node before the tap, so the popup is built from the new
        // content.
        if (pHtml != null)
            DataManager.GetInstance().GetNode("guide").ContentNode["html"] = pHtml;
        Tap.On(Canvas, "Guide", 30);
        return Popup("StatiquePopup").GetComponentInChildren<HTMLCreator>();
    }

    static void Close(HTMLCreator pPage)
    {
        Assert.True(Engine.Click(pPage.closeButton.gameObject));
        // Two frames let the close take effect before the popup is looked up again.
        Engine.Run(2);
        Assert.Null(Popup("StatiquePopup"));
    }

    [Fact]
    public void ImageAndTextPopupHotspotsNavigate()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        Tap.On(Canvas, "Carte du lac", 30);
        RectTransform lBackground = (RectTransform)Popup("ImageAndTextPopup").transform.Find("Background");
        // The 900x600 background is centred on its anchor.
        Assert.Equal(new Rect(-450, -300, 900, 600), lBackground.rect);
        Assert.Equal(Vector2.zero, lBackground.anchoredPosition);
        Assert.Contains("Description | \"Touchez la chapelle à gauche.\"", Engine.Dump());
        // Opening a popup leaves the current menu URL unchanged.
        Assert.Equal("/ete/patrimoine", Tap.Url);

        // Une zone vers un identifiant inconnu mène à l'accueil sans erreur, la popup reste jusqu'au toucher hors d'elle ; les onglets naviguent encore.
        Assert.True(Engine.Click(Popup("ImageAndTextPopup").transform.Find("ClickableZone/Fake_phare").gameObject));
        Engine.Run(60);
        Assert.Equal("/", Tap.Url);
        // A tap at (1800, 100) lands outside the popup, which closes it.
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
        // The hotspot selects the matching list item rather than opening a menu of its own.
        Assert.True(Tap.Find(Canvas, "Chapelle Saint-Jean").GetComponent<SimpleMenuItem>().IsSelected);
        Assert.Equal("/ete/patrimoine", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    // Le lecteur montre « écoulé / total », le curseur mène au temps touché ; la popup se ferme au bout des 10 s ou touchée hors du lecteur.
    [Fact]
    public void VideoPopupPlaysThenClosesAtTheEnd()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        Tap.On(Canvas, "Film en grand", 2);
        UIVideoPlayer lPlayer = Popup("VideoPopup").GetComponentInChildren<UIVideoPlayer>();
        Assert.Equal(new Vector2(1280, 720), ((RectTransform)lPlayer.transform).rect.size);
        Assert.Equal(Vector2.zero, ((RectTransform)lPlayer.transform).anchoredPosition);
        Assert.Contains("video intro.mp4 (playing)", Engine.Dump());
        Assert.Equal("00:00:00 / 00:00:10", VideoTime.text);
        Assert.Equal("VideoPlayer_Pause", lPlayer.transform.Find("PlayPause").GetComponent<Image>().sprite.name);
        Assert.Equal(1280f / 720, lPlayer.VideoRatio, 3);
        // After 280 frames the popup is still open. Thirty more frames pass the end of the
        // 10-second video, and it closes.
        Engine.Run(280);
        Assert.NotNull(Popup("VideoPopup"));
        Engine.Run(30);
        Assert.Null(Popup("VideoPopup"));

        Tap.On(Canvas, "Film en grand", 2);
        // Clicking the slider seeks to the touched point, here 5 of the 10 seconds.
        Assert.True(Engine.Click(Popup("VideoPopup").GetComponentInChildren<Slider>().gameObject));
        Assert.StartsWith("00:00:05 / 00:00:10", VideoTime.text);
        Assert.True(Engine.Click(new Vector2(1800, 100)));
        Engine.Run(2);
        Assert.Null(Popup("VideoPopup"));
        Assert.Equal("/ete/patrimoine", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    // La page `guide` (HTMLCreator dans la zone de la popup) : texte, image légendée, vidéo, QR, diaporama toutes les 5 s ; une image touchée
    // s'ouvre en plein écran (0,6 s).
    [Fact]
    public void StatiquePopupShowsTheGuideInItsZoneAndCloses()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        // Start time for measuring the 5-second slideshow interval.
        float lStart = Time.time;
        HTMLCreator lPage = Guide();
        RectTransform lZone = (RectTransform)Popup("StatiquePopup").transform.Find("HtmlPart");
        Assert.Equal(new Vector2(1600, 900), lZone.rect.size);
        // The 1600x900 zone is offset by (160, -90) from its anchor.
        Assert.Equal(new Vector2(160, -90), lZone.anchoredPosition);
        string lDump = Engine.Dump();
        Assert.Contains("p(Clone) | \"Bonjour <b>!</b>\\nLac\"", lDump);
        Assert.Contains("AltText | \"Lac\"", lDump);
        Assert.True(lPage.Loading == null);
        Assert.Equal(0, ((RectTransform)lPage.table.transform).anchoredPosition.x, 1);
        // Row 0, column 1 holds the image, the video and the 512-pixel QR texture, in that order.
        Transform lMedia = Cell(lPage, 0, 1);
        Assert.Equal("lac", Picture(lMedia, 0).texture.name);
        Assert.True(lMedia.GetChild(1).GetComponentInChildren<UnityEngine.Video.VideoPlayer>().isPlaying);
        Assert.Equal(512, Picture(lMedia, 2).texture.width);
        Transform lSlideshow = Cell(lPage, 1, 0).GetChild(0);
        Assert.Equal("chapelle", Picture(lSlideshow, 1).texture.name);
        Assert.True(Engine.RunUntil(() => lSlideshow.GetChild(1).gameObject.activeSelf, 200));
        // The second slide appears between 5 and 5.5 seconds after the tap.
        Assert.InRange(Time.time - lStart, 5, 5.5);
        Engine.Run(40);
        // The first slide is hidden while the second shows. The slideshow then wraps back to it.
        Assert.False(lSlideshow.GetChild(0).gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => lSlideshow.GetChild(0).gameObject.activeSelf, 200));

        Assert.True(Engine.Click(Picture(lMedia, 0).gameObject));
        FullScreenImages lFull = lPage.fullScreenSlideshow;
        Assert.True(lFull.gameObject.activeSelf);
        Engine.Run(10);
        // The full-screen image is still growing after 10 frames. It reaches its 800x600 size by
        // 25 frames.
        Assert.NotEqual(new Vector2(800, 600), lFull.imageView.rectTransform.sizeDelta);
        Engine.Run(15);
        Assert.Equal(new Vector2(800, 600), lFull.imageView.rectTransform.sizeDelta);
        Assert.Equal("lac", lFull.imageView.texture.name);
        Assert.True(Engine.Click(lFull.close.gameObject));
        Assert.False(lFull.gameObject.activeSelf);
        Close(lPage);
        Assert.Equal("/ete/patrimoine", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    // Un <br> ouvert fait échouer l'analyse, la popup se ferme encore. Un commentaire est sauté, les td sans largeur se partagent la ligne,
    // `noslideshow` retire l'image du plein écran, une source absente donne la texture blanche ; le lecteur du plein écran donne à chaque
    // vidéo sa propre durée.
    [Fact]
    public void GuideParseFailureAndEdgeCases()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        HTMLCreator lPage = Guide("<table><tr><td><p>a<br>b</p></td></tr></table>");
        // An unclosed <br> makes the parser return no root. The table stays empty, but the popup
        // still closes.
        Assert.Contains("HTML Parse failed, root is null.", Engine.Errors);
        Assert.Equal(0, lPage.table.transform.childCount);
        Close(lPage);

        lPage = Guide("<table><!-- note --><tr><td><img src=\"lac\" noslideshow=\"1\"/></td><td><img src=\"chapelle\"/></td>"
            + "<td><img src=\"absente\"/></td></tr><tr><td><video src=\"intro.mp4\"/><video src=\"DemoCom.mp4\"/></td></tr></table>");
        // The comment is skipped, so the table has only its two tr rows.
        Assert.Equal(2, lPage.table.transform.childCount);
        // Three td without a width share the 1600-pixel zone, about 533.33 each.
        Assert.Equal(1600 / 3f, ((RectTransform)Cell(lPage, 0, 1)).sizeDelta.x, 2);
        // With noslideshow the image has no button and no raycast target, so it cannot open full
        // screen.
        Assert.Null(Cell(lPage, 0, 0).GetComponentInChildren<Button>());
        Assert.False(Picture(Cell(lPage, 0, 0), 0).raycastTarget);
        // A missing source falls back to Unity's white texture.
        Assert.Same(Texture2D.whiteTexture, Picture(Cell(lPage, 0, 2), 0).texture);
        FullScreenImages lFull = lPage.fullScreenSlideshow;
        Assert.True(Engine.Click(Picture(Cell(lPage, 0, 1), 0).gameObject));
        Engine.Run(25);
        Assert.Equal("chapelle", lFull.imageView.texture.name);
        // The full-screen size follows the picture: 400x200 here, against 800x600 for lac.
        Assert.Equal(new Vector2(400, 200), lFull.imageView.rectTransform.sizeDelta);
        Assert.True(Engine.Click(lFull.close.gameObject));
        Assert.True(Engine.Click(Picture(Cell(lPage, 1, 0), 0).gameObject));
        Engine.Run(5);
        Assert.EndsWith(" / 00:00:10", lFull.video.GetComponentInChildren<Text>().text);
        // After moving right to the second video and starting it, the player shows that video's
        // own 20-second length instead of the first one's 10.
        Assert.True(Engine.Click(lFull.right.gameObject));
        Assert.True(Engine.Click(lFull.video.transform.Find("PlayPause").gameObject));
        Engine.Run(5);
        Assert.EndsWith(" / 00:00:20", lFull.video.GetComponentInChildren<Text>().text);
    }
}
