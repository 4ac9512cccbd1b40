// Fils d'Ariane des gabarits Evlalin et Departemental, avec les pastilles de pages de la liste de fiches départementale.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BreadcrumbsTest
{
    [Fact]
    public void EvlalinCrumbsGrowTheBarAndBackEmptiesIt()
    {
        const string lCanvas = "EvlalinCanvas(Clone)";
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        // The bar's height follows its crumbs: 180 while it has crumbs, 0 when it has none.
        RectTransform lBar = (RectTransform)GameObject.Find(lCanvas + "/MainMenu/BreadcrumbPart").transform;
        Tap.On(lCanvas, "Randonnées");
        // Opening Randonnées from the home screen gives Accueil then Randonnées as the crumb
        // texts.
        Assert.Equal(new[] { "Accueil", "Randonnées" }, lBar.Find("BreadcrumbMenu").GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(180, lBar.rect.height);

        // Back returns to /home, removes every crumb and collapses the bar, and the home menu's
        // items are listed again.
        Assert.True(Engine.Click(lBar.Find("NavigationsButtons/Back").gameObject));
        Engine.Run(60);
        Assert.Equal("/home", Tap.Url);
        Assert.Equal(0, lBar.Find("BreadcrumbMenu").childCount);
        Assert.Equal(0, lBar.rect.height);
        Assert.Contains("ItemName | \"Patrimoine\"", Engine.Dump());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DepartementalCrumbsPagesAndTheTurnedArrow()
    {
        const string lCanvas = "DepartementalMenu(Clone)";
        Kiosk.Boot("Departemental");
        // Two taps open Le département and then its Patrimoine entry; the zone's crumb texts
        // follow that path.
        Tap.On(lCanvas, "Le département");
        Tap.On(lCanvas, "Patrimoine");
        Transform lZone = GameObject.Find(lCanvas + "/MainMenu/BreadcrumbZone").transform;
        Assert.Equal(new[] { "Le département", "Patrimoine" }, lZone.GetComponentsInChildren<Text>().Select(t => t.text));
        // The Patrimoine list spans two pages, so the paging bar shows buttons 1 and 2.
        DrarimexPaging lPaging = GameObject.Find(lCanvas).GetComponentInChildren<DrarimexPaging>();
        Assert.Equal(new[] { "1", "2" }, lPaging.GetComponentsInChildren<Text>().Select(t => t.text));

        // Page 2 scrolls the list to its bottom (normalized y 0) and leaves button 2 at a width of
        // 30.
        Tap.On(lCanvas, "2", 30);
        Assert.Equal(0, GameObject.Find(lCanvas).GetComponentInChildren<DrarimexFicheList>().GetComponentInChildren<ScrollRect>().normalizedPosition.y, 2);
        Assert.Equal(30, ((RectTransform)Tap.Find(lCanvas, "2").transform).rect.width, 1);

        // Une page seule (liste de 40) : pas de barre de pages, aucune taille NaN.
        Assert.True(Engine.Click(GameObject.Find(lCanvas + "/MainMenu/ZoneMenu/DrarimexFicheList(Clone)/SwitchMosaicList")));
        Engine.Run(30);
        Assert.False(lPaging.gameObject.activeSelf);

        // Collapsing the menu turns the arrow on the second crumb by 180°; tapping that arrow goes
        // to the parent level, /departement.
        Assert.True(Engine.Click(GameObject.Find(lCanvas + "/MainMenu/ResizeMenuButton")));
        Engine.Run(30);
        Transform lArrow = lZone.GetChild(1).Find("Arrow");
        Assert.Equal(180, lArrow.eulerAngles.z, 1);
        Assert.Equal(0, ((RectTransform)lZone.GetChild(0).Find("IconBg")).rect.width); // le parent n'a plus d'icône, son nom reste lisible avant la flèche
        Assert.True(Engine.Click(lArrow.gameObject));
        Engine.Run(60);
        Assert.Equal("/departement", Tap.Url);
        Assert.Empty(Engine.Errors);
    }
}
