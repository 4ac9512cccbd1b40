// Gabarit Departemental : navigation (tuiles, réduction du menu, fil d'Ariane, neige, office), tuiles et liste de fiches, réserve d'entrées.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the Departemental menu canvas through its tiles, menu collapse, breadcrumb, snow, office
/// colours, fiche lists and entry reserve. Each test starts with Kiosk.Boot, except the last, which
/// boots DemoCom and enters Departemental from there. Each test then taps entries by label with
/// Tap.On or clicks buttons by path with Click, and runs frames so animations and navigation settle
/// before it checks sizes, URLs and colours. The helpers read everything under the cloned canvas.
/// Every test ends by requiring Engine.Errors to be empty, so any logged error fails it even when
/// the layout checks pass.
/// </summary>
public class DepartementalShellTest
{
    /// <summary>
    /// Unity names an instantiated prefab with a "(Clone)" suffix, so every path below is rooted at
    /// that name.
    /// </summary>
    const string Canvas = "DepartementalMenu(Clone)";

    /// <summary>
    /// The path is passed as the assertion message, so a failed click names the button. The default
    /// 60 frames let the menu animation finish before the caller asserts.
    /// </summary>
    static void Click(string pPath, int pFrames = 60)
    {
        Assert.True(Engine.Click(GameObject.Find(Canvas + "/" + pPath)), pPath);
        Engine.Run(pFrames);
    }

    /// <summary>
    /// GameObject.Find returns null for a wrong path, which turns into a NullReferenceException
    /// here rather than an assertion failure.
    /// </summary>
    static float Width(string pPath) => ((RectTransform)GameObject.Find(Canvas + "/" + pPath).transform).rect.width;

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive objects, so only items
    /// currently shown are counted.
    /// </summary>
    static T[] Items<T>() where T : Component => GameObject.Find(Canvas).GetComponentsInChildren<T>();

    /// <summary>
    /// With no child name this measures the item itself; a missing child makes Transform.Find
    /// return null and the cast fail.
    /// </summary>
    static Vector2 Size(Component pItem, string pChild = null) => ((RectTransform)(pChild == null ? pItem.transform : pItem.transform.Find(pChild))).rect.size;

    static Color Cube => GameObject.Find("WorldManager/Cube").GetComponent<Renderer>().material.color;

    [Fact]
    public void DepartementResizesNavigatesSnowsAndOpensAnOffice()
    {
        Kiosk.Boot("Departemental");
        Tap.On(Canvas, "Le département");
        // The department shows four tiles at full size, 288×288.
        Assert.Equal(4, Items<DrarimexMenuListItem>().Length);
        Assert.All(Items<DrarimexMenuListItem>(), i => Assert.Equal(new Vector2(288, 288), Size(i)));
        Kiosk.AssertReadable(GameObject.Find(Canvas + "/MainMenu/ZoneMenu").transform);

        // Collapsing narrows MainMenu to 308 and flattens each tile to 288×134, keeping the width.
        Click("MainMenu/ResizeMenuButton");
        Assert.Equal(308, Width("MainMenu"));
        Assert.All(Items<DrarimexMenuListItem>(), i => Assert.Equal(new Vector2(288, 134), Size(i)));
        Kiosk.AssertReadable(GameObject.Find(Canvas + "/MainMenu/ZoneMenu").transform);
        Assert.Equal(new Rect(0.2f, 0.1f, 0.65f, 0.8f), BaseApplication.GetInstance().CameraMgr.RectView);
        Assert.True(BaseApplication.GetModule(out DynamicCompassModule lCompass));
        // The compass display rectangle starts at x 308, the collapsed menu width, so it begins
        // where the menu ends.
        Assert.Equal(new Rect(308, 0, 1612, 75), lCompass.displayRect);

        Tap.On(Canvas, "Randonnées");
        // One level below the department, the breadcrumb holds two entries.
        Assert.Equal(2, GameObject.Find(Canvas + "/MainMenu/BreadcrumbZone").transform.childCount);
        Kiosk.AssertReadable(GameObject.Find(Canvas + "/MainMenu/ZoneMenu").transform);
        Kiosk.AssertReadable(GameObject.Find(Canvas + "/MainMenu/BreadcrumbZone").transform);
        // Tap.On here finds the breadcrumb label, not a tile, since the tile list now shows
        // Randonnées' content.
        Tap.On(Canvas, "Le département"); // le fil d'Ariane se touche
        Assert.Equal("/departement", Tap.Url);

        Tap.On(Canvas, "Ski");
        // Opening Ski turns the world cube red; Back must both restore the URL and reset it to
        // white.
        Assert.Equal(Color.red, Cube);
        Click("NavigationButtons/BackButton");
        Assert.Equal("/departement", Tap.Url);
        Assert.Equal(Color.white, Cube);

        Click("NavigationButtons/HomeButton");
        Assert.Equal("/", Tap.Url);
        // Home restores the full 1000 px menu even though it was collapsed before.
        Assert.Equal(1000, Width("MainMenu"));

        // Un office sans enfant ouvre le département à ses couleurs
        Tap.On(Canvas, "Office du lac");
        // The office has no children of its own, so it lands on /departement but with its own logo
        // sprite and line colour.
        Assert.Equal("/departement", Tap.Url);
        Assert.Equal("office_lac_logo", GameObject.Find(Canvas + "/MainMenu/Logo").GetComponent<Image>().sprite.name);
        Assert.Equal(new Color(0, 130 / 255f, 110 / 255f), GameObject.Find(Canvas + "/MainMenu/Logo/Lines/TopLine").GetComponent<Image>().color);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ResizeAfterHomeCollapsesAtTheFirstTap()
    {
        Kiosk.Boot("Departemental");
        Tap.On(Canvas, "Le département");
        Click("MainMenu/ResizeMenuButton");
        Click("NavigationButtons/HomeButton");
        // After Home the menu is wide again; the next check proves a single resize tap collapses
        // it rather than toggling from a stale state.
        Assert.Equal(1000, Width("MainMenu"));
        Tap.On(Canvas, "Le département");
        Click("MainMenu/ResizeMenuButton");
        Assert.Equal(308, Width("MainMenu"));
        Assert.Empty(Engine.Errors);
    }

    // Plus d'entrées que le menu réduit n'en montre : la liste défile sous le doigt, vue à sa place seulement, jusqu'à la dernière
    [Fact]
    public void LongListScrollsToItsLastEntry()
    {
        Kiosk.Boot("Departemental");
        DataNode lDepartement = DataManager.GetInstance().GetNode("departement");
        // ToList copies the children first so AddRange does not read the list it is growing; every
        // child then appears twice.
        lDepartement.Children.AddRange(lDepartement.Children.ToList());
        Tap.On(Canvas, "Le département");
        Click("MainMenu/ResizeMenuButton");
        Transform lContent = Object.FindObjectOfType<DrarimexMenuList>().transform.Find("Viewport/Content");
        // The last item is the duplicated Patrimoine entry, as the expected URL shows.
        DrarimexMenuListItem lLast = Items<DrarimexMenuListItem>().Last();
        // Before scrolling, the last tile lies below the screen and the click is expected to fail.
        Assert.False(Engine.Click(lLast.gameObject)); // sous l'écran
        // The drag is applied to the Viewport (Content's parent), and the returned rectangle is
        // the list's own area.
        Rect lList = Tap.DragUp(lContent.parent, 50, 650);
        // The visible part of the content must not rise above the list, so scrolled tiles are
        // clipped at the viewport.
        Assert.True(Kiosk.Seen(lContent).yMax <= lList.yMax);
        Assert.True(Engine.Click(lLast.gameObject));
        Engine.Run(60);
        Assert.Equal("/departement/patrimoine", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TilesShowTheirIconAndFichesTheirFirstPicture()
    {
        Kiosk.Boot("Departemental");
        Tap.On(Canvas, "Le département");
        // Tiles keep the department's child order, each with its own icon at 170×170.
        Assert.Equal(new[] { "icone_rando", "icone_loisirs", "icone_ski", "icone_patrimoine" }, Items<DrarimexMenuListItem>().Select(i => i.transform.Find("Image").GetComponent<Image>().sprite.name));
        Assert.Equal(new Vector2(170, 170), Size(Items<DrarimexMenuListItem>()[0], "Image"));

        // La première image qui n'est pas une vidéo, en vignette
        Tap.On(Canvas, "Loisirs");
        DrarimexFicheListItem lPlage = Items<DrarimexFicheListItem>().Single(i => i.CurrentData.Id == "plage_lac");
        Texture lPicture = lPlage.transform.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>().texture;
        // plage_lac shows a 341×256 picture, the first of its images that is not a video.
        Assert.Equal(new Vector2(341, 256), new Vector2(lPicture.width, lPicture.height));
        Assert.Equal(new Color(0, 90 / 255f, 160 / 255f), lPlage.transform.Find("PinSquare").GetComponent<Image>().color);

        Click("NavigationButtons/BackButton");
        Tap.On(Canvas, "Ski");
        // Every Ski fiche has no picture, so each falls back to the sans_image texture.
        Assert.All(Items<DrarimexFicheListItem>(), i => Assert.Equal("sans_image", i.transform.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>().texture.name));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HikesComeNearestFirstAsTilesOrRows()
    {
        Kiosk.Boot("Departemental");
        Tap.On(Canvas, "Le département");
        Tap.On(Canvas, "Randonnées");
        // Sorting by x gives the on-screen order; it must read nearest hike first.
        DrarimexFicheListItem[] lHikes = Items<DrarimexFicheListItem>().OrderBy(i => i.RectTr.anchoredPosition.x).ToArray();
        Assert.Equal(new[] { "Tour du lac", "Chemin de la cascade", "Montée au refuge" }, lHikes.Select(i => i.CurrentData.Name));
        Assert.All(lHikes, i => Assert.Equal(new Vector2(215, 210), Size(i)));
        Kiosk.AssertReadable(GameObject.Find(Canvas + "/MainMenu/ZoneMenu").transform);
        Kiosk.AssertReadable(GameObject.Find(Canvas + "/MainMenu/BreadcrumbZone").transform);
        // In mosaic mode the switch is labelled "Liste", offering the other view.
        Assert.Equal("Liste", GameObject.Find(Canvas + "/MainMenu/ZoneMenu/DrarimexFicheList(Clone)/SwitchMosaicList/Text").GetComponent<Text>().text);

        Click("MainMenu/ZoneMenu/DrarimexFicheList(Clone)/SwitchMosaicList");
        // The same item objects are resized in place to 215×50 rows, not recreated, since lHikes
        // is still valid.
        Assert.All(lHikes, i => Assert.Equal(new Vector2(215, 50), Size(i)));
        Kiosk.AssertReadable(GameObject.Find(Canvas + "/MainMenu/ZoneMenu").transform);
        Assert.Equal("Mosaïque", GameObject.Find(Canvas + "/MainMenu/ZoneMenu/DrarimexFicheList(Clone)/SwitchMosaicList/Text").GetComponent<Text>().text);

        Tap.On(Canvas, "Tour du lac");
        Assert.Equal("/departement/randonnees/tour_lac", Tap.Url);
        Assert.Empty(Engine.Errors);
    }

    // Les entrées mises de côté par les listes meurent avec la scène : un nouveau démarrage (univers DemoCom) en refait.
    [Fact]
    public void TwoDepartementalBootsListTheDepartement()
    {
        // The loop enters Departemental twice from the DemoCom universe picker, going back through
        // BackCanvas each time. The second pass proves the lists rebuild their reserved entries
        // after the first scene was unloaded.
        Kiosk.Boot("DemoCom");
        for (int i = 0; i < 2; i++)
        {
            Assert.True(Engine.Click(GameObject.Find("DemoComCanvas(Clone)/Universes/Departemental")));
            // RunBoot gets up to 20000 frames for the scene switch.
            Assert.True(Player.RunBoot(20000, false));
            Tap.On(Canvas, "Le département");
            Assert.Equal(4, Items<DrarimexMenuListItem>().Length);
            Tap.On(Canvas, "Randonnées");
            Assert.Equal(3, Items<DrarimexFicheListItem>().Length);
            Click("NavigationButtons/HomeButton");
            Assert.True(Engine.Click(GameObject.Find("BackCanvas(Clone)/Back")));
            Assert.True(Player.RunBoot(20000, false));
        }
        Assert.Empty(Engine.Errors);
    }
}
