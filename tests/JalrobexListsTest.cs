// Gabarit Jalrobex, listes des onglets : liste défilante groupée par durée, fil d'Ariane, liste en pages, variantes d'entrées.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Touchers d'un écran par le texte affiché : l'objet porteur du texte (un bouton, une entrée de liste) sous une racine de la scène.
public static class Tap
{
    /// <summary>
    /// First throws when no Text has this label. When several match, the first one in hierarchy
    /// order wins. The text's parent is what receives the click.
    /// </summary>
    public static GameObject Find(string pRoot, string pText) =>
        GameObject.Find(pRoot).GetComponentsInChildren<Text>().First(t => t.text == pText).transform.parent.gameObject;

    public static void On(string pRoot, string pText, int pFrames = 60)
    {
        Assert.True(Engine.Click(Find(pRoot, pText)), pText + " n'est pas touchable :\n" + Engine.Dump());
        Engine.Run(pFrames);
    }

    // Un doigt glissé en dix images d'un point à l'autre, puis levé.
    public static void Drag(Vector2 pFrom, Vector2 pTo)
    {
        // This is eleven samples, from i = 0 to 10, with the pointer held down. It is then
        // released on the end point, and 40 frames let the list settle.
        for (int i = 0; i <= 10; i++)
        {
            Engine.SetMouse(Vector2.Lerp(pFrom, pTo, i / 10f), true);
            Engine.Step();
        }
        Engine.SetMouse(pTo, false);
        Engine.Run(40);
    }

    // Un doigt glissé vers le haut au milieu de ce qu'on voit d'une partie, de pFrom à pTo pixels au-dessus de son bas ; ce qu'on en voyait.
    public static Rect DragUp(Component pPart, float pFrom, float pTo)
    {
        Rect lSeen = Kiosk.Seen(pPart);
        Drag(new Vector2(lSeen.center.x, lSeen.yMin + pFrom), new Vector2(lSeen.center.x, lSeen.yMin + pTo));
        return lSeen;
    }

    public static string Url => BaseApplication.GetInstance().MenuMgr.CurrentUrl;
}

public class JalrobexListsTest
{
    const string Canvas = "JalrobexCanvas(Clone)";

    static void Back() => Assert.True(Engine.Click(GameObject.Find(Canvas + "/Menu/NavigationButtons/BackButton")));

    [Fact]
    public void RandonneesGroupsByDurationAndTheBouclesCrumbLeadsBack()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Randonnées");
        string lList = Engine.Dump();
        // IndexOf returns −1 for a missing label, so the "> 0" check fails whenever one is absent.
        // Sorted order means each duration header comes before its own entry.
        int[] lOrder = new[] { "\"Jusqu'à 2h\"", "\"1h30\"", "\"Entre 2h et 4h\"", "\"3h\"", "\"Plusieurs jours\"", "\"2 jours\"" }.Select(s => lList.IndexOf(s)).ToArray();
        Assert.True(lOrder.All(i => i > 0) && lOrder.SequenceEqual(lOrder.OrderBy(i => i)), lList);
        // A duration group with no entries shows no header.
        Assert.DoesNotContain("4h et plus", lList);
        // Only separators with a label are checked, because empty ones carry nothing to read.
        Kiosk.AssertDrawnOn(GameObject.Find(Canvas).GetComponentsInChildren<Text>().Where(t => t.transform.parent.name == "Separator(Clone)" && t.text != "").ToArray());

        Tap.On(Canvas, "Boucles");
        RectTransform lZone = (RectTransform)GameObject.Find(Canvas).GetComponentInChildren<SimpleBreadcrumb>().transform.parent;
        Assert.Equal("Boucles", lZone.GetComponentInChildren<SimpleBreadcrumb>().transform.Find("Title").GetComponent<Text>().text);
        // The breadcrumb zone and its first child are both 60 high, so the zone is no taller than
        // the crumb.
        Assert.Equal(60, ((RectTransform)lZone.GetChild(0)).rect.height);
        Assert.Equal(60, lZone.rect.height);
        Tap.On(Canvas, "Boucle de la forêt");
        Assert.Equal("/ete/randos/boucles/boucle_foret", Tap.Url);
        // Tapping the crumb title goes back one level, to the parent list.
        Tap.On(Canvas, "Boucles");
        Assert.Equal("/ete/randos/boucles", Tap.Url);
        Assert.Contains("ItemName | \"Boucle de la forêt\"", Engine.Dump());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SentiersShowPagesAndReopenOnTheLastOne()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Sentiers");
        ScrollRect lScroll = GameObject.Find(Canvas).GetComponentInChildren<ScrollWithSwipe>();
        Transform lPages = lScroll.content;
        Assert.Equal(3, lPages.childCount);
        // A page holds as many 60-pixel rows as fit in the content height; for example, 600 gives
        // 10 rows.
        Assert.Equal(Mathf.FloorToInt(((RectTransform)lPages).rect.height / 60), lPages.GetChild(0).childCount);
        Paging lBar = GameObject.Find(Canvas).GetComponentInChildren<Paging>();
        Assert.Equal(new[] { "1", "2", "3" }, lBar.GetComponentsInChildren<Text>().Select(t => t.text));

        Tap.On(Canvas, "2", 30);
        // With three pages, the positions are 0, 0.5 and 1, so page 2 is at 0.5.
        Assert.Equal(0.5f, lScroll.normalizedPosition.x, 2);
        Rect lChip = ((RectTransform)Tap.Find(Canvas, "2").transform).rect;
        Assert.Equal(30, lChip.width, 1);
        Assert.Equal(60, lChip.height, 1);
        // La dernière ligne de la page (Sentier 24) est au-dessus de la barre des pages.
        Vector3[] lRow = new Vector3[4], lBarCorners = new Vector3[4];
        ((RectTransform)Tap.Find(Canvas, "Sentier 24").transform).GetWorldCorners(lRow);
        ((RectTransform)lBar.transform).GetWorldCorners(lBarCorners);
        // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right. This compares
        // the row's bottom edge with the bar's top edge.
        Assert.True(lRow[0].y >= lBarCorners[1].y, lRow[0].y + " < " + lBarCorners[1].y);
        Tap.On(Canvas, "Sentier 24");
        Assert.Equal("/ete/sentiers/sentier_24", Tap.Url);
        Back();
        Engine.Run(60);
        lScroll = GameObject.Find(Canvas).GetComponentInChildren<ScrollWithSwipe>();
        // After Back, the list reopens on the same page, 2.
        Assert.Equal(0.5f, lScroll.normalizedPosition.x, 2);
        Assert.Contains("ItemName | \"Sentier 25\"", Engine.Dump());

        // Un glissé vers la droite revient à la première page.
        Tap.Drag(new Vector2(100, 600), new Vector2(400, 600));
        // Normalized x at 0 is the first page.
        Assert.Equal(0, lScroll.normalizedPosition.x, 2);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PatrimoineShowsEachEntryVariantAndTheMuseesIconCrumb()
    {
        Kiosk.Boot("Jalrobex");
        Tap.On(Canvas, "Patrimoine");
        string lList = Engine.Dump();
        Assert.Contains("ItemComplement | \"Annecy\"", lList);
        Assert.Contains("Icon | sprite:icone_patrimoine", lList);
        Assert.Contains("ItemInfo | \"Annecy\"", lList);
        Assert.Contains("video intro.mp4", lList);
        // L'image est ajustée au masque après son chargement (lac 4:3 dans un masque de 150×100).
        Image lPicture = GameObject.Find(Canvas).GetComponentInChildren<ImageAndTextMenuItem>().transform.Find("ImageMask/Image").GetComponent<Image>();
        Assert.Equal("lac", lPicture.sprite.name);
        // The width fills the 150-wide mask, and the height follows the 800×600 ratio: 150 × 3/4 =
        // 112.5, kept as 112, which covers the 100-high mask.
        Assert.Equal(new Vector2(150, 112), lPicture.rectTransform.rect.size);

        // Glissée vers le haut, la liste montre ses dernières lignes ; elle revient au même endroit après une fiche.
        ScrollRect lScroll = GameObject.Find(Canvas).GetComponentInChildren<SimpleListMenu>().GetComponentInParent<ScrollRect>();
        // The drag is 500 pixels upward. The range allows a slight overshoot past the end, down to
        // −0.05.
        Tap.Drag(new Vector2(250, 200), new Vector2(250, 700));
        float lPosition = lScroll.verticalNormalizedPosition;
        Assert.InRange(lPosition, -0.05f, 0.5f);
        Tap.On(Canvas, "Musées");
        IconBreadcrumb lCrumb = GameObject.Find(Canvas).GetComponentInChildren<IconBreadcrumb>();
        Assert.Equal("Musées", lCrumb.transform.Find("Title").GetComponent<Text>().text);
        Assert.Equal("icone_patrimoine", lCrumb.transform.Find("Icon").GetComponent<Image>().sprite.name);
        Back();
        Engine.Run(60);
        // After the detail page, the scroll position is back within 0.02 of where it was.
        Assert.InRange(lScroll.verticalNormalizedPosition, lPosition - 0.02f, lPosition + 0.02f);
        Assert.Empty(Engine.Errors);
    }
}
