// Gabarit Evlalin : cartes de Patrimoine sur deux rangées, fiche en popup fermée par Retour, horloge, fenêtre sur la carte.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the Evlalin canvas after dismissing the attract screen. It checks the clock, the
/// Patrimoine cards laid out on two rows, and a fiche that opens as a popup and closes with Back
/// without changing the URL. It also follows the InverseMask offset as a hike fiche opens a window
/// on the map and Back closes it. Frame counts are chosen so one check falls mid-animation and the
/// next after it ends.
/// </summary>
public class EvlalinShellTest
{
    const string Canvas = "EvlalinCanvas(Clone)";

    static string Text(Component pCard, string pPath) => pCard.transform.Find(pPath).GetComponent<Text>().text;

    /// <summary>
    /// Back is also what closes an open fiche popup.
    /// </summary>
    static void Back() => Assert.True(Engine.Click(GameObject.Find(Canvas + "/MainMenu/BreadcrumbPart/NavigationsButtons/Back")));

    [Fact]
    public void PatrimoineCardsOnTwoRowsOpenTheirFicheAndBackClosesIt()
    {
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        string lHour = GameObject.Find(Canvas + "/MainMenu/TopMenu/TimeZone/Hour").GetComponent<Text>().text;
        // The previous minute is also accepted, since the clock may have been drawn just before
        // the minute changed.
        Assert.Contains(lHour, new[] { DateTime.Now.ToString("HH:mm"), DateTime.Now.AddMinutes(-1).ToString("HH:mm") });

        Tap.On(Canvas, "Patrimoine", 120);
        EvlalinPreviewMenuItem[] lCards = GameObject.Find(Canvas).GetComponentsInChildren<EvlalinPreviewMenuItem>();
        Assert.Equal(7, lCards.Length);
        Assert.All(lCards, c => Assert.Equal(new Vector2(360, 588), c.RectTr.rect.size));
        // Exactly two distinct y positions means the seven cards sit on two rows.
        Assert.Equal(2, lCards.Select(c => c.RectTr.anchoredPosition.y).Distinct().Count());
        Assert.Equal("74000 Annecy", Text(lCards[0], "City"));
        Assert.Equal(new[] { "14", "07" }, new[] { Text(lCards[0], "Date/Day"), Text(lCards[0], "Date/Month") });
        Assert.Equal("sans_image", lCards.Single(c => c.CurrentData.Id == "basilique").transform.Find("ImageMask/Image").GetComponent<RawImage>().texture.name);

        Tap.On(Canvas, "Château d'Annecy");
        Assert.NotNull(GameObject.Find(Canvas + "/EvlalinSimpleFiche(Clone)"));
        // The fiche opens as a popup, so the URL stays on the Patrimoine list.
        Assert.Equal("/home/patrimoine", Tap.Url);
        Back();
        Engine.Run(60);
        Assert.Null(GameObject.Find(Canvas + "/EvlalinSimpleFiche(Clone)"));
        // Closing the popup leaves all seven cards in place.
        Assert.Equal(7, GameObject.Find(Canvas).GetComponentsInChildren<EvlalinPreviewMenuItem>().Length);

        // Les cartes se ferment sans recharger d'image (celle sans photo n'en a pas)
        Assert.True(Engine.Click(GameObject.Find(Canvas + "/MainMenu/BreadcrumbPart/NavigationsButtons/Home")));
        Engine.Run(60);
        Assert.Equal("home", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HikeFicheOpensAWindowOnTheMapThatBackCloses()
    {
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        InverseMask lMask = GameObject.Find(Canvas).GetComponent<InverseMask>();
        Tap.On(Canvas, "Randonnées");
        Assert.True(Engine.Click(Tap.Find(Canvas, "Boucle des crêtes")));
        Engine.Run(5);
        // Five frames in, the mask is still moving; x has left 1 but not reached its final third.
        Assert.InRange(lMask.offset.x, 0.34f, 0.99f);
        Engine.Run(60);
        // Unity's Vector4 == compares approximately, which tolerates float rounding where
        // Assert.Equal would not.
        Assert.True(new Vector4(1f / 3f, 0.276041668f, 0, 0.244791672f) == lMask.offset, lMask.offset.ToString());

        Back();
        Engine.Run(5);
        // Back animates the mask back the other way; z is caught mid-way.
        Assert.InRange(lMask.offset.z, 0.01f, 0.99f);
        Engine.Run(60);
        // Once the fiche has closed, the offset is back to Vector4.one.
        Assert.Equal(Vector4.one, lMask.offset);
        Assert.Null(GameObject.Find(Canvas + "/EvlalinRandoFiche(Clone)"));
        Assert.Empty(Engine.Errors);
    }
}
