// Gabarit Jalrobex, menu latéral : Start, onglets (dont l'onglet collant), en-tête, saison, partenaires, masquage, redirections.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Side-menu tests of the Jalrobex template; paths are resolved under the canvas, and each Click
/// asserts the object took the click before running frames.
/// </summary>
public class JalrobexShellTest
{
    const string Canvas = "JalrobexCanvas(Clone)";

    /// <summary>
    /// Transform.Find gives null for a wrong path, so a caller then fails with a
    /// NullReferenceException.
    /// </summary>
    static Transform Find(string pPath) => GameObject.Find(Canvas).transform.Find(pPath);

    static void Click(string pPath, int pFrames = 60)
    {
        // The path is the failure message, naming the object that did not take the click.
        Assert.True(Engine.Click(Find(pPath).gameObject), pPath);
        Engine.Run(pFrames);
    }

    static string Sprite(string pPath) => Find(pPath).GetComponent<Image>().sprite.name;

    [Fact]
    public void StartStickyTabHeaderSeasonPartnersAndShowHide()
    {
        Kiosk.Boot("Jalrobex");
        // Start opens /ete/randos, and the tab labels must fit their buttons.
        Click("Home/Start");
        Assert.Equal("/ete/randos", Tap.Url);
        Kiosk.AssertDrawnOn(GameObject.Find(Canvas).GetComponentsInChildren<Button>().Where(b => b.name == "TabButton").Select(b => b.GetComponentInChildren<Text>()).ToArray());
        Tap.On(Canvas, "Tour des crêtes");
        Tap.On(Canvas, "Patrimoine");
        Assert.Equal("/ete/patrimoine", Tap.Url);
        Tap.On(Canvas, "Randonnées");
        // Back on Randonnées after another tab, the page opened earlier in that tab reopens
        // instead of the tab's root.
        Assert.Equal("/ete/randos/tour_cretes", Tap.Url);
        // The header leads back to the root URL "/".
        Click("Menu/Header");
        Assert.Equal("/", Tap.Url);

        // Switching to winter swaps the menu content and both the logo and header sprites.
        Click("Home/SeasonToggle");
        Assert.Equal(SeasonEnum.WINTER, Season.selectedSeason);
        Assert.Contains("ItemName | \"Ski alpin\"", Engine.Dump());
        Assert.Equal("jalrobex_logo_hiver", Sprite("Home/LogoMask/Logo"));
        Assert.Equal("jalrobex_header_hiver", Sprite("Menu/Header/Image"));

        RectTransform lPartners = (RectTransform)Find("Home/PartnersPart/PartnersMask");
        // The partners button grows the mask to 500×530 within 30 frames; tapping its image
        // shrinks it back to 500×100.
        Click("Home/PartnersPart/PartnersButton", 30);
        Assert.Equal(new Vector2(500, 530), lPartners.rect.size);
        Click("Home/PartnersPart/PartnersMask/Image", 30);
        Assert.Equal(new Vector2(500, 100), lPartners.rect.size);

        // Hiding slides Home 500 px left and turns the arrow by 180°; a second click brings Home
        // back to x = 0.
        Click("ShowHideButton", 30);
        Assert.Equal(-500, ((RectTransform)Find("Home")).anchoredPosition.x);
        Assert.Equal(180, Find("ShowHideButton/Arrow").eulerAngles.z, 1);
        Click("ShowHideButton", 30);
        Assert.Equal(0, ((RectTransform)Find("Home")).anchoredPosition.x);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RedirectsOpenTheirTargetOrTheNodeItself()
    {
        Kiosk.Boot("Jalrobex");
        Click("Home/Start");
        Tap.On(Canvas, "Tous les sentiers");
        Assert.Equal("/ete/sentiers", Tap.Url);
        Tap.On(Canvas, "Randonnées");
        // A redirect entry opens its target; an entry that is not redirected opens its own node.
        Tap.On(Canvas, "Refuge des Aiguilles");
        Assert.Equal("/ete/randos/refuge", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    // Un glissé du curseur de saison au-delà de la moitié, relâché, le pose à l'autre bout et change la saison.
    [Fact]
    public void DraggedSeasonToggleSnapsOnRelease()
    {
        Kiosk.Boot("Jalrobex");
        Vector3[] lCorners = new Vector3[4];
        ((RectTransform)Find("Home/SeasonToggle")).GetWorldCorners(lCorners);
        // The drag runs along the toggle's vertical middle, from 20 px inside its left edge to 150
        // px short of its right edge.
        float lY = (lCorners[0].y + lCorners[2].y) / 2;
        Tap.Drag(new Vector2(lCorners[0].x + 20, lY), new Vector2(lCorners[2].x - 150, lY));
        Assert.Equal(1, Find("Home/SeasonToggle").GetComponent<Slider>().value);
        Assert.Equal(SeasonEnum.WINTER, Season.selectedSeason);
        Assert.Contains("ItemName | \"Ski alpin\"", Engine.Dump());
        Assert.Empty(Engine.Errors);
    }
}
