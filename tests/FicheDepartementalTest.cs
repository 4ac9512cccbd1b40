// Fiches du gabarit Departemental, dans la zone de menu de 1000 px : service (DrarimexFicheService) à onglets Description et
// Services, rando (DrarimexFicheRando) avec ses blocs, ses QR de téléchargement et la simulation de SimulationModuleV2.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks the Departemental fiches inside the 1000 px menu zone. The service fiche is checked for
/// its tabs, contact lines, QR popups and gallery, and the hike fiche for its info blocks,
/// downloads and trail simulation. Open boots the kiosk and navigates to a real content URL. Create
/// needs a booted kiosk and builds a fiche from a test node, so layout rules can be checked on
/// content the sample data lacks. Tap returns the QR popup a button opens. Some tests also collapse
/// the menu and drag the description to prove the fiches follow the narrower zone and scroll inside
/// their tab.
/// </summary>
public class FicheDepartementalTest
{
    static BaseApplication App => BaseApplication.GetInstance();

    /// <summary>
    /// The fiches are created under this zone, the same parent Create uses.
    /// </summary>
    static Transform ZoneMenu => GameObject.Find("DepartementalMenu(Clone)/MainMenu/ZoneMenu").transform;

    // L'url qu'appelle la ligne de la liste
    static T Open<T>(string pUrl) where T : Component
    {
        // Open boots the kiosk itself, so callers must not boot first.
        Kiosk.Boot("Departemental");
        App.MenuMgr.NavigateTo(pUrl);
        Engine.Run(60);
        // Returns the first active component of that type, or null if navigation built none.
        return Object.FindObjectOfType<T>();
    }

    // Une fiche faite d'un nœud de test, comme DepartementalMenuManager la crée
    static T Create<T>(string pContent) where T : Component
    {
        string lTemplate = typeof(T).Name;
        // Template and style both take the type name. For example, Create<DrarimexFicheService>
        // with {"type":"Musée"} yields behaviour.main.template and style "DrarimexFicheService",
        // with that object as "content".
        var lNode = new DataNode("test", "/departement/test", SimpleJSON.JSON.Parse("{\"behaviour\":{\"main\":{\"template\":\"" + lTemplate + "\",\"style\":\"" + lTemplate + "\"}},\"content\":" + pContent + "}"), "Test");
        // The caller must have booted already, since CreateMenu goes through the running MenuMgr.
        var lMenu = (Component)App.MenuMgr.CreateMenu(lNode, ZoneMenu);
        Engine.Run(20);
        // The cast throws if CreateMenu built a different kind of menu for this template.
        return (T)lMenu;
    }

    static Transform Find(Component pFiche, string pPath) => pFiche.transform.Find(pPath);

    static string Text(Component pFiche, string pPath) => Find(pFiche, pPath).GetComponent<Text>().text;

    static DrarimexQRPopup Tap(Component pFiche, string pPath)
    {
        Assert.True(Engine.Click(Find(pFiche, pPath).gameObject), pPath);
        Engine.Run(10);
        // Null when the tapped button opened no popup.
        return Object.FindObjectOfType<DrarimexQRPopup>();
    }

    [Fact]
    public void ServiceSheetShowsDescriptionAndServices()
    {
        DrarimexFicheService lFiche = Open<DrarimexFicheService>("/departement/loisirs/maison_lac");
        Assert.Equal("Maison du lac", Text(lFiche, "Title"));
        Kiosk.AssertReadable(lFiche);
        Assert.Equal("Base de loisirs", Text(lFiche, "Type"));
        Assert.Equal("74000 Lacville", Text(lFiche, "AdressLine/Text"));
        // The three tab buttons show, but the Goto tab's content stays hidden until it is chosen.
        Assert.Equal(new[] { true, true, true }, new[] { "Description", "Services", "Goto" }.Select(t => Find(lFiche, "Tabs/Buttons/" + t + "Button").gameObject.activeSelf)); // Goto : IsochroneModule et JourneyModule
        Assert.False(Find(lFiche, "Tabs/GotoTab").gameObject.activeSelf);

        string lContent = "Tabs/DescriptionTab/Viewport/DescriptionTabContent/";
        Assert.Equal("04 50 11 22 33", Text(lFiche, lContent + "FirstInfos/Column1/Phone/PhoneValue"));
        Assert.Equal("Entrée 3 €, gratuit pour les moins de 6 ans", Text(lFiche, lContent + "SecondInfos/Column1/PricesText"));
        Assert.Equal("Français • Anglais • Italien", Text(lFiche, lContent + "SecondInfos/Column2/LanguageValue"));

        DrarimexQRPopup lPopup = Tap(lFiche, lContent + "FirstInfos/Column1/Web/WebButton");
        Assert.Equal(LanguageManager.GetValue("DrarimexQRCodePopup_Web"), lPopup.transform.Find("Description").GetComponent<Text>().text);
        Assert.True(Engine.Click(lPopup.transform.Find("Close").gameObject));

        Assert.True(Engine.Click(Find(lFiche, "Tabs/Buttons/ServicesButton").gameObject));
        Engine.Run(20);
        // Switching tabs fades ServicesTab fully in within 20 frames.
        Assert.Equal(1, Find(lFiche, "Tabs/ServicesTab").GetComponent<CanvasGroup>().alpha);
        Kiosk.AssertReadable(lFiche);
        RectTransform lServices = (RectTransform)Find(lFiche, "Tabs/ServicesTab/Viewport/VerticalLayout/Services");
        Assert.Equal(new[] { "Wifi", "Parking", "Location de vélos" }, lServices.GetComponentsInChildren<Text>().Select(t => t.text));
        // Three services sit on one row at 245 px steps.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(245, 0), new Vector2(490, 0) }, lServices.Cast<RectTransform>().Select(r => r.anchoredPosition));
        // With one row there is no row spacing, so the height is a single 30 px line.
        Assert.Equal(30, lServices.rect.height); // une rangée de 4 colonnes : pas d'espacement
        Assert.Equal(2, Find(lFiche, "Tabs/ServicesTab/Viewport/VerticalLayout/Equipments").childCount);
        Assert.Empty(Engine.Errors);
    }

    // La galerie de la Maison du lac : ses images en grille, la première dans Full (ajustée au cadre), celle touchée y passe ; elle suit le menu réduit et rouvert.
    [Fact]
    public void ServiceGalleryShowsTheTappedImageAndFollowsTheMenuSize()
    {
        DrarimexFicheService lFiche = Open<DrarimexFicheService>("/departement/loisirs/maison_lac");
        Transform lViewer = Find(lFiche, "Tabs/DescriptionTab/Viewport/DescriptionTabContent/MediaViewer");
        RectTransform lGrid = (RectTransform)lViewer.Find("GridPart");
        Assert.Equal(2, lGrid.childCount);
        RectTransform lSecond = (RectTransform)lGrid.GetChild(1);
        // The second thumbnail sits 120 px to the right at 105×68, fully opaque.
        Assert.Equal(new Vector2(120, 0), lSecond.anchoredPosition);
        Assert.Equal(new Vector2(105, 68), lSecond.sizeDelta);
        Assert.Equal(1, lSecond.GetComponent<CanvasGroup>().alpha);
        RawImage lMain = lViewer.Find("Full").GetComponentInChildren<RawImage>();
        Assert.Equal(800, lMain.texture.width);
        // The first image is already sized 480×360 against a 480×270 frame when the fiche opens,
        // before any tap or resize.
        Assert.Equal(new Vector2(480, 360), lMain.rectTransform.rect.size); // ajustée au cadre de 480×270 dès l'ouverture
        Assert.True(Engine.Click(lSecond.gameObject));
        // The tap swaps the main texture at once, with no frames run, to the 400-wide second
        // image.
        Assert.Equal(400, lMain.texture.width);

        Assert.True(Engine.Click(GameObject.Find("DepartementalMenu(Clone)/MainMenu/ResizeMenuButton")));
        Engine.Run(30);
        // Collapsed, the grid narrows to 290×270 and each thumbnail to 90×60.
        Assert.Equal(new Vector2(290, 270), lGrid.sizeDelta);
        Kiosk.AssertReadable(lFiche); // la fiche dans le menu réduit
        Assert.Equal(new Vector2(90, 60), lSecond.sizeDelta);
        RectTransform lLast = (RectTransform)Find(lFiche, "Tabs/DescriptionTab/Viewport/DescriptionTabContent/SecondInfos");
        Assert.True(Kiosk.Seen(lLast).height < lLast.rect.height); // sous l'écran, jusqu'à ce qu'un doigt fasse défiler la description
        // global:: is needed because this class declares its own Tap method, which hides the Tap
        // helper class.
        global::Tap.DragUp(Find(lFiche, "Tabs/DescriptionTab"), 100, 600);
        Assert.Equal(lLast.rect.height, Kiosk.Seen(lLast).height);
        Assert.True(Engine.Click(GameObject.Find("DepartementalMenu(Clone)/MainMenu/ResizeMenuButton")));
        Engine.Run(30);
        Assert.Equal(new Vector2(470, 270), lGrid.sizeDelta);
        // Reopened, the grid returns to 470 wide and sits at x 500.
        Assert.Equal(new Vector2(500, 0), lGrid.anchoredPosition);
        Assert.Empty(Engine.Errors);
    }

    // La ligne Type montre le type, et seulement quand il y en a un ; la galerie garde 12 images au plus.
    [Fact]
    public void TypeLineFollowsTheTypeAndTheGalleryStopsAtTwelve()
    {
        Kiosk.Boot("Departemental");
        // Thirteen images are given; the gallery keeps twelve and there is no type, so the Type
        // line hides.
        var lNoType = Create<DrarimexFicheService>("{\"address\":\"1 rue du Lac\",\"images\":[" + string.Join(",", Enumerable.Repeat("\"lac\"", 13)) + "]}");
        Assert.False(Find(lNoType, "Type").gameObject.activeSelf);
        Assert.Equal(12, Find(lNoType, "Tabs/DescriptionTab/Viewport/DescriptionTabContent/MediaViewer/GridPart").childCount);
        DrarimexFicheService lFiche = Create<DrarimexFicheService>("{\"type\":\"Musée\"}");
        Assert.Equal("Musée", Text(lFiche, "Type"));
        // With no address and no services, the address line and the Services tab button hide.
        Assert.False(Find(lFiche, "AdressLine").gameObject.activeSelf);
        Assert.False(Find(lFiche, "Tabs/Buttons/ServicesButton").gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HikeFicheShowsItsBlocksDownloadsAndPlaysTheTrail()
    {
        DrarimexFicheRando lFiche = Open<DrarimexFicheRando>("/departement/randonnees/tour_lac");
        Assert.Equal("Tour du lac", Text(lFiche, "Title"));
        Kiosk.AssertReadable(lFiche);
        Assert.True(Find(lFiche, "Tabs/Buttons/DescriptionButton").gameObject.activeSelf);
        Assert.True(Find(lFiche, "Tabs/Buttons/GotoButton").gameObject.activeSelf);

        Transform lGrid = Find(lFiche, "Tabs/DescriptionTab/Viewport/DescriptionTabContent/InfosLine/IconesGrid");
        Assert.Equal(new[] { "1h45", "4.8km", "boucle", "120m" }, lGrid.GetComponentsInChildren<ImageAndTextBloc>().Select(b => b.transform.Find("Text").GetComponent<Text>().text));
        // Difficulty shows as one lit note out of four.
        Assert.Equal(new[] { "fiche_note_on", "fiche_note_off", "fiche_note_off", "fiche_note_off" }, lGrid.Find("DifficultyBloc/Items").Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name));
        // Five blocks wrap three per row at 240 px steps, the second row 160 px lower.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(240, 0), new Vector2(480, 0), new Vector2(0, -160), new Vector2(240, -160) }, lGrid.Cast<RectTransform>().Select(r => r.anchoredPosition));

        DrarimexQRPopup lPopup = Tap(lFiche, "Tabs/DescriptionTab/Viewport/DescriptionTabContent/InfosLine/DownloadButtons/PDFButton");
        Assert.Equal(LanguageManager.GetValue("DrarimexQRCodePopup_PDF"), lPopup.transform.Find("Description").GetComponent<Text>().text);
        Assert.True(Engine.Click(lPopup.transform.Find("Close").gameObject));

        Assert.True(BaseApplication.GetModule(out SimulationModuleV2 lSimulation));
        Text lSpeed = Find(lFiche, "ElevationProfil/ButtonZone/SpeedText").GetComponent<Text>();
        Assert.True(Engine.Click(Find(lFiche, "ElevationProfil/ButtonZone/Play").gameObject));
        // Up to 300 frames for the simulation to start and the camera to finish aligning on the
        // trail.
        Assert.True(Engine.RunUntil(() => lSimulation.isPlaying && App.CameraMgr.alignmentCompleted, 300));
        Engine.Run(10);
        // A trail under 6 km starts at speed x1; a second Play tap doubles it.
        Assert.Equal("x1", lSpeed.text); // moins de 6 km
        Assert.Matches(@"^\d+\.\d km$", Find(lFiche, "ElevationProfil/GraphZone/GraphPointer/Distance").GetComponent<Text>().text);
        Assert.True(Engine.Click(Find(lFiche, "ElevationProfil/ButtonZone/Play").gameObject));
        Assert.Equal("x2", lSpeed.text);
        Assert.True(Engine.Click(Find(lFiche, "ElevationProfil/ButtonZone/Deco/Stop").gameObject));
        Assert.False(lSimulation.isPlaying);

        // Menu réduit : la description dépasse l'onglet ; un doigt la fait défiler, coupée à l'onglet, jusqu'au bouton PDF
        Assert.True(Engine.Click(GameObject.Find("DepartementalMenu(Clone)/MainMenu/ResizeMenuButton")));
        Engine.Run(60);
        // The menu is collapsed first so the description overflows its tab before the drag.
        Rect lTab = global::Tap.DragUp(Find(lFiche, "Tabs/DescriptionTab"), 100, 600);
        Assert.True(Kiosk.Seen(Find(lFiche, "Tabs/DescriptionTab/Viewport/DescriptionTabContent")).yMax <= lTab.yMax); // vue dans l'onglet seulement
        // After scrolling, the PDF button is reachable and opens its popup.
        Assert.NotNull(Tap(lFiche, "Tabs/DescriptionTab/Viewport/DescriptionTabContent/InfosLine/DownloadButtons/PDFButton"));
        Assert.Empty(Engine.Errors);
    }

    // Une valeur absente retire son bloc (4 blocs : 2 colonnes), une url vide son bouton ; la distance vient du contenu.
    [Fact]
    public void MissingValuesRemoveTheirBlocksAndButtons()
    {
        Kiosk.Boot("Departemental");
        // No "denivelation" value and an empty gpx URL are given on purpose.
        DrarimexFicheRando lFiche = Create<DrarimexFicheRando>("{\"durationStr\":\"2h\",\"distance\":\"7.5\",\"type_trajet\":\"aller\",\"difficulty\":{\"text\":\"Dur\",\"value\":3,\"max_value\":5},\"pdf\":\"https://example.org/r.pdf\",\"gpx\":\"\"}");
        Transform lLine = Find(lFiche, "Tabs/DescriptionTab/Viewport/DescriptionTabContent/InfosLine");
        Assert.Null(lLine.Find("IconesGrid/Denivelation_ImageAndTextBloc"));
        // The distance text comes from the content value plus "km", since there is no trail to
        // measure.
        Assert.Equal("7.5km", lLine.Find("IconesGrid/Distance_ImageAndTextBloc/Text").GetComponent<Text>().text); // la distance du contenu, sans tracé
        Assert.Equal("trajet_aller", lLine.Find("IconesGrid/TrackType_ImageAndTextBloc/Image").GetComponent<Image>().sprite.name);
        // max_value 5 gives five difficulty items.
        Assert.Equal(5, lLine.Find("IconesGrid/DifficultyBloc/Items").childCount);
        // With four blocks, the grid uses two columns instead of three.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(240, 0), new Vector2(0, -160), new Vector2(240, -160) }, lLine.Find("IconesGrid").Cast<RectTransform>().Select(r => r.anchoredPosition));
        Assert.NotNull(lLine.Find("DownloadButtons/PDFButton"));
        Assert.Null(lLine.Find("DownloadButtons/GPXButton"));
        // Without a trail, the elevation profile is hidden.
        Assert.False(Find(lFiche, "ElevationProfil").gameObject.activeSelf); // pas de tracé
        Assert.Empty(Engine.Errors);
    }
}
