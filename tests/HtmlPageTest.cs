// Page HTML (HTMLCreator) : la page `guide` de Jalrobex rendue comme StatiquePopup le fait, les médias en plein écran, les cas limites du parseur.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class HtmlPageTest
{
    // La zone que StatiquePopup donne à HTMLCreator (sa popup, en attendant son prefab : le chantier des menus).
    static HTMLCreator Open(string pHtml, bool[] pClosed)
    {
        RectTransform lZone = new GameObject("HtmlPart").AddComponent<Image>().rectTransform;
        lZone.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        lZone.anchorMin = lZone.anchorMax = lZone.pivot = new Vector2(0, 1);
        lZone.offsetMin = lZone.offsetMax = Vector2.zero;
        lZone.anchoredPosition3D = new Vector3(160, -90, 0);
        lZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1600);
        lZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 900);
        HTMLCreator lCreator = HTMLCreator.Create(lZone);
        lCreator.OnClose += (s, e) => pClosed[0] = true;
        lCreator.StartCoroutine(lCreator.Init(pHtml, true));
        Engine.Run(30);
        return lCreator;
    }

    static Transform Cell(HTMLCreator pPage, int pRow, int pCol) => pPage.table.transform.GetChild(pRow).GetChild(pCol);

    static RawImage Picture(Transform pCell, int pIndex) => pCell.GetChild(pIndex).GetChild(0).GetComponent<RawImage>();

    [Fact]
    public void GuidePageShowsTextMediaAndSlideshowThenFullScreen()
    {
        Kiosk.Boot("Jalrobex");
        bool[] lClosed = { false };
        float lStart = Time.time;
        HTMLCreator lPage = Open(DataManager.GetInstance().GetNode("guide").ContentNode["html"].Value, lClosed);
        string lDump = Engine.Dump();
        Assert.Contains("p(Clone) | \"Bonjour <b>!</b>\\nLac\"", lDump);
        Assert.Contains("AltText | \"Lac\"", lDump);
        Assert.True(lPage.Loading == null);
        Assert.Equal(0, ((RectTransform)lPage.table.transform).anchoredPosition.x, 1);
        Transform lMedia = Cell(lPage, 0, 1);
        Assert.Equal("lac", Picture(lMedia, 0).texture.name);
        Assert.True(lMedia.GetChild(1).GetComponentInChildren<VideoPlayer>().isPlaying);
        Assert.Equal(512, Picture(lMedia, 2).texture.width);
        Transform lSlideshow = Cell(lPage, 1, 0).GetChild(0);
        Assert.Equal("chapelle", Picture(lSlideshow, 1).texture.name);
        Assert.True(Engine.RunUntil(() => lSlideshow.GetChild(1).gameObject.activeSelf, 200));
        Assert.InRange(Time.time - lStart, 5, 5.5);
        Engine.Run(40);
        Assert.False(lSlideshow.GetChild(0).gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => lSlideshow.GetChild(0).gameObject.activeSelf, 200));

        Assert.True(Engine.Click(Picture(lMedia, 0).gameObject));
        FullScreenImages lFull = lPage.fullScreenSlideshow;
        Assert.True(lFull.gameObject.activeSelf);
        Engine.Run(10);
        Assert.NotEqual(new Vector2(800, 600), lFull.imageView.rectTransform.sizeDelta);
        Engine.Run(15);
        Assert.Equal(new Vector2(800, 600), lFull.imageView.rectTransform.sizeDelta);
        Assert.Equal("lac", lFull.imageView.texture.name);
        Assert.True(Engine.Click(lFull.close.gameObject));
        Assert.False(lFull.gameObject.activeSelf);
        Assert.True(Engine.Click(lPage.closeButton.gameObject));
        Assert.True(lClosed[0]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OpenBreakFailsTheParseYetCloseWorks()
    {
        Kiosk.Boot("Jalrobex");
        bool[] lClosed = { false };
        HTMLCreator lPage = Open("<table><tr><td><p>a<br>b</p></td></tr></table>", lClosed);
        Assert.Contains("HTML Parse failed, root is null.", Engine.Errors);
        Assert.Equal(0, lPage.table.transform.childCount);
        Assert.True(Engine.Click(lPage.closeButton.gameObject));
        Assert.True(lClosed[0]);
    }

    // Un commentaire est sauté, les td sans largeur se partagent la ligne, `noslideshow` retire l'image du plein écran,
    // une source absente donne la texture blanche.
    [Fact]
    public void CommentWidthsNoslideshowAndMissingSource()
    {
        Kiosk.Boot("Jalrobex");
        HTMLCreator lPage = Open("<table><!-- note --><tr><td><img src=\"lac\" noslideshow=\"1\"/></td><td><img src=\"chapelle\"/></td>"
            + "<td><img src=\"absente\"/></td></tr></table>", new bool[1]);
        Assert.Equal(1, lPage.table.transform.childCount);
        Assert.Equal(1600 / 3f, ((RectTransform)Cell(lPage, 0, 1)).sizeDelta.x, 2);
        Assert.Null(Cell(lPage, 0, 0).GetComponentInChildren<Button>());
        Assert.False(Picture(Cell(lPage, 0, 0), 0).raycastTarget);
        Assert.Same(Texture2D.whiteTexture, Picture(Cell(lPage, 0, 2), 0).texture);
        Assert.True(Engine.Click(Picture(Cell(lPage, 0, 1), 0).gameObject));
        Engine.Run(25);
        Assert.Equal("chapelle", lPage.fullScreenSlideshow.imageView.texture.name);
        Assert.Equal(new Vector2(400, 200), lPage.fullScreenSlideshow.imageView.rectTransform.sizeDelta);
    }
}
