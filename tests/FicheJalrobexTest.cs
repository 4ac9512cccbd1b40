// Fiches de Jalrobex ouvertes depuis les listes des onglets : page HTML (FicheStatique), fiche service (FicheServiceBase),
// fiche rando du territoire (FicheRando) avec le panneau de SimulationModule, circuit (FicheCircuit).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FicheJalrobexTest
{
    /// <summary>
    /// Shorthand for the running application instance used by every helper and test below.
    /// </summary>
    static BaseApplication App => BaseApplication.GetInstance();

    /// <summary>
    /// Picks the first active SimpleMenuItem under the menu manager whose data name is pName;
    /// inactive rows left over from other menus are skipped, and First throws if none matches.
    /// </summary>
    static SimpleMenuItem Entry(string pName) =>
        App.MenuMgr.GetComponentsInChildren<SimpleMenuItem>().First(i => i.gameObject.activeInHierarchy && i.CurrentData.Name == pName);

    // L'onglet de la liste puis la ligne de la fiche, comme les tape le visiteur.
    static T Open<T>(string pList, string pName) where T : Component
    {
        // Navigates straight to the list's path, then lets 40 runs pass so the rows exist before
        // Entry searches them.
        App.MenuMgr.NavigateTo(pList);
        Engine.Run(40);
        Assert.True(Engine.Click(Entry(pName).gameObject));
        Engine.Run(40);
        // Returns the first T in the scene, or null if clicking the row opened some other kind of
        // sheet.
        return Object.FindObjectOfType<T>();
    }

    static void Home()
    {
        // The Home button closes any open sheet and returns to the home screen.
        Assert.True(Engine.Click(GameObject.Find("JalrobexCanvas(Clone)/Menu/NavigationButtons/HomeButton")));
        Engine.Run(40);
    }

    /// <summary>
    /// Text of the Text component at pPath under the sheet; Find returns null on a wrong path, so
    /// the call then throws.
    /// </summary>
    static string Text(Component pFiche, string pPath) => pFiche.transform.Find(pPath).GetComponent<Text>().text;

    /// <summary>
    /// activeSelf, not activeInHierarchy, so a block counts as shown even while a parent is hidden.
    /// </summary>
    static bool Active(Component pFiche, string pPath) => pFiche.transform.Find(pPath).gameObject.activeSelf;

    /// <summary>
    /// For each direct child of pParent in order, the sprite name of the first Image in that child
    /// or below it.
    /// </summary>
    static string[] Sprites(Transform pParent) => pParent.Cast<Transform>().Select(t => t.GetComponentInChildren<Image>().sprite.name).ToArray();

    [Fact]
    public void HistoryPageShowsItsTextAndLeavesNothing()
    {
        Kiosk.Boot("Jalrobex");
        FicheStatique lFiche = Open<FicheStatique>("/ete/patrimoine", "Histoire");
        // Engine.Dump is a text dump of the scene, so this checks the page's text was rendered.
        Assert.Contains("Le village est né au bord du lac", Engine.Dump());
        // La page commence en haut à gauche de la fiche : la ligne du texte est dans sa zone, à l'écran.
        Vector3[] lZone = new Vector3[4], lRow = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, in that order, for
        // both the sheet zone and the first table row.
        lFiche.RectTr.GetWorldCorners(lZone);
        ((RectTransform)Object.FindObjectOfType<HTMLCreator>().table.transform.GetChild(0)).GetWorldCorners(lRow);
        // Top-left corners within 0.1 of each other: the page starts at the zone's top-left; the
        // row corner goes into the failure message.
        Assert.True(Vector3.Distance(lZone[1], lRow[1]) < 0.1f, lRow[1].ToString());
        // The row's bottom lies between the zone's bottom and the lower of the zone's top and the
        // screen height, so the row is on screen.
        Assert.InRange(lRow[0].y, lZone[0].y, Mathf.Min(lZone[1].y, Screen.height));
        // Right edges equal to one decimal place.
        Assert.Equal(lZone[2].x, lRow[2].x, 1); // et sur toute sa largeur (un texte de largeur nulle ne se lit pas)
        Home();
        App.MenuMgr.NavigateTo("/ete/patrimoine");
        Engine.Run(40);
        // Back on the list, the Histoire entry is listed again.
        Assert.Contains("ItemName | \"Histoire\"", Engine.Dump());
        // Neither the page nor its HTMLCreator survives the trip home, and its text has left the
        // dump.
        Assert.Null(Object.FindObjectOfType<FicheStatique>());
        Assert.Null(Object.FindObjectOfType<HTMLCreator>());
        Assert.DoesNotContain("Le village est né", Engine.Dump());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ExhibitionSheetShowsItsPartsAndHidesTheEmptyOnes()
    {
        Kiosk.Boot("Jalrobex");
        FicheServiceBase lFiche = Open<FicheServiceBase>("/ete/patrimoine", "Exposition");
        Kiosk.AssertReadable(lFiche);
        // Title and type come from the exhibition's data; the rating and photo have no data and
        // stay hidden.
        Assert.Equal("Exposition", Text(lFiche, "TitleLine/nameLine/nom"));
        Assert.Equal("Musée", Text(lFiche, "TitleLine/typeLine/type"));
        Assert.False(Active(lFiche, "TitleLine/typeLine/notation"));
        Assert.False(Active(lFiche, "Photo"));

        // Path prefix of the contact block; its trailing slash is trimmed further down to reach
        // the block itself.
        string lContact = "InfosServiceBloc/Colonne1/ContactBloc/";
        Assert.Equal("Place de l'église", Text(lFiche, lContact + "AddressLine/Text"));
        Assert.Equal("fiche_address", lFiche.transform.Find(lContact + "AddressLine/Image").GetComponent<Image>().sprite.name);
        // Phone and mail lines are hidden because the exhibition has neither.
        Assert.False(Active(lFiche, lContact + "PhoneLine"));
        Assert.False(Active(lFiche, lContact + "MailLine"));
        // Language flags appear in the data's order, French then English.
        Assert.Equal(new[] { "langue_francais", "langue_anglais" }, Sprites(lFiche.transform.Find("InfosServiceBloc/Colonne2/LanguesBloc/LanguesEntries")));
        Text[] lPayments = lFiche.transform.Find("InfosServiceBloc/Colonne2/PaymentsBloc/PaymentsEntries").GetComponentsInChildren<Text>();
        // Each payment entry is rendered as a bullet "● " followed by its label, in data order.
        Assert.Equal(new[] { "● Carte bancaire", "● Espèces" }, lPayments.Select(t => t.text));
        Assert.Equal("Roboto-Light", lPayments[0].font.name);
        // Textes des blocs à la couleur des textes de bloc (Fiche_textBloc_color), lisibles sur le fond des blocs (Fiche_bloc-color)
        Assert.Equal(new Color(230 / 255f, 240 / 255f, 245 / 255f), lFiche.transform.Find(lContact.TrimEnd('/')).GetComponent<Image>().color);
        // Assert.All checks the first Text under each of the three paths against the block text
        // colour.
        Assert.All(new[] { lContact + "AddressLine/Text", "InfosServiceBloc/Colonne2/LanguesBloc/LanguesTitle/Text", "InfosServiceBloc/Colonne2/PaymentsBloc/PaymentsEntries" },
            p => Assert.Equal(new Color(0, 90 / 255f, 120 / 255f), lFiche.transform.Find(p).GetComponentInChildren<Text>().color));

        // Opening hours and price go into their own title-and-text blocks.
        Assert.Equal("Tous les jours de 10h à 18h", Text(lFiche, "Ouverture_TitleAndTextBloc/Text"));
        Assert.Equal("Entrée libre", Text(lFiche, "Tarif_TitleAndTextBloc/Text"));
        // Each block without data must be hidden; the path is passed as the failure message to
        // name the culprit.
        foreach (string lEmpty in new[] { "InfoSup_TitleAndTextBloc", "Equipment_TitleAndGridTextBloc", "Service_TitleAndGridTextBloc", "QRCodeCompanion", "GoTo", "TimeToGo" })
            Assert.False(Active(lFiche, lEmpty), lEmpty);
        // The label grid shows the Famille label with its label_famille picture.
        Assert.Equal("Famille", lFiche.GetComponentInChildren<ImageAndTextGridBloc>().GetComponentInChildren<Text>().text);
        Assert.Equal(new[] { "label_famille" }, Sprites(lFiche.GetComponentInChildren<ImageAndTextGridBloc>().transform));
        // This QR code is 180 wide.
        Assert.Equal(180, lFiche.transform.Find("QRCode/QR").GetComponent<Image>().sprite.texture.width);
        Assert.Empty(Engine.Errors);
    }

    // Le bandeau de l'exposition : la vidéo d'abord (16:10, image 300), les images à sa hauteur ; une flèche défile tant qu'on la tient.
    // Un média touché s'ouvre en plein écran (la vidéo, puis les images à leur taille), où droite et gauche bouclent.
    [Fact]
    public void ExhibitionStripScrollsAndOpensItsMediaFullScreen()
    {
        Kiosk.Boot("Jalrobex");
        // The media strip is the ImageViewer inside the exhibition sheet.
        ImageViewer lViewer = Open<FicheServiceBase>("/ete/patrimoine", "Exposition").GetComponentInChildren<ImageViewer>();
        RectTransform lItems = lViewer.itemsFather;
        // Three items: the video first, then the two images.
        Assert.Equal(3, lItems.childCount);
        UIVideoPlayer lVideo = lItems.GetChild(0).GetComponent<UIVideoPlayer>();
        Assert.Equal(300, lVideo.Player.frame);
        // 16:10 at height 281 gives a width of 281 × 1.6 = 449.6.
        Assert.Equal(281 * 1.6f, ((RectTransform)lVideo.transform).rect.width, 1);
        Assert.Equal("ImageViewer_play", lVideo.transform.Find("Play").GetComponent<Image>().sprite.name);
        Assert.Equal("lac", lItems.GetChild(1).name);
        // lac is 4:3, so at height 281 it is 281 × 4 / 3 ≈ 374.7 wide.
        Assert.Equal(new Vector2(281 * 4 / 3f, 281), ((RectTransform)lItems.GetChild(1)).rect.size);
        // The third item keeps a size of 400 × 200.
        Assert.Equal(new Vector2(400, 200), ((RectTransform)lItems.GetChild(2)).rect.size);

        ScrollRect lScroll = lViewer.GetComponentInChildren<ScrollRect>();
        var lCorners = new Vector3[4];
        ((RectTransform)lViewer.rightButton.transform).GetWorldCorners(lCorners);
        // The button's centre is half the sum of its bottom-left and top-right corners.
        Vector2 lRight = (lCorners[0] + lCorners[2]) * 0.5f;
        // The button is held down for 20 runs, then released.
        Engine.SetMouse(lRight, true);
        Engine.Run(20);
        Engine.SetMouse(lRight, false);
        Engine.Run(2);
        float lMoved = lScroll.horizontalNormalizedPosition;
        // Holding for 20 runs moves the strip partway, between 0.05 and 0.2 of its range.
        Assert.InRange(lMoved, 0.05f, 0.2f);
        Engine.Run(10);
        // Ten more runs leave the position unchanged to three decimals: scrolling stops on
        // release.
        Assert.Equal(lMoved, lScroll.horizontalNormalizedPosition, 3);

        // Clicking the video opens the full-screen viewer on the video, with the image view
        // hidden.
        Assert.True(Engine.Click(lItems.GetChild(0).gameObject));
        FullScreenImages lFull = Object.FindObjectOfType<FullScreenImages>();
        Engine.Run(5);
        Assert.True(lFull.video.gameObject.activeSelf);
        Assert.False(lFull.imageView.gameObject.activeSelf);
        Assert.EndsWith("intro.mp4", lFull.video.Player.url);
        // Right steps video → lac (800 × 600) → chapelle (400 × 200) → video again, wrapping at
        // the end.
        Assert.True(Engine.Click(lFull.right.gameObject));
        Engine.Run(25);
        Assert.Equal("lac", lFull.imageView.texture.name);
        Assert.Equal(new Vector2(800, 600), lFull.imageView.rectTransform.sizeDelta);
        Assert.True(Engine.Click(lFull.right.gameObject));
        Engine.Run(25);
        Assert.Equal(new Vector2(400, 200), lFull.imageView.rectTransform.sizeDelta);
        Assert.True(Engine.Click(lFull.right.gameObject));
        Engine.Run(5);
        Assert.True(lFull.video.gameObject.activeSelf);
        // Left from the video wraps back to chapelle, the last image.
        Assert.True(Engine.Click(lFull.left.gameObject));
        Engine.Run(25);
        Assert.True(lFull.imageView.gameObject.activeSelf);
        Assert.Equal("chapelle", lFull.imageView.texture.name);
        Assert.True(Engine.Click(lFull.close.gameObject));
        // Close hides the full-screen viewer rather than destroying it.
        Assert.False(lFull.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    // Une seule image : elle remplit Photo (500 px de large) ; sans autre donnée, tous les blocs sont cachés.
    [Fact]
    public void SingleImageFillsThePhoto()
    {
        Kiosk.Boot("Jalrobex");
        // The node is built inline: FicheServiceBase template and style, and content made of one
        // image, chapelle, with nothing else.
        DataNode lNode = new DataNode("photo", "/ete/patrimoine/photo", SimpleJSON.JSON.Parse(
            "{\"behaviour\":{\"main\":{\"template\":\"FicheServiceBase\",\"style\":\"FicheServiceBase\"}},\"content\":{\"images\":[\"chapelle\"]}}"), "Photo");
        // CreateMenu builds the sheet under the main canvas without going through any list.
        var lFiche = (FicheServiceBase)App.MenuMgr.CreateMenu(lNode, App.MainCanvas.transform);
        Engine.Run(10);
        RawImage lPhoto = lFiche.transform.Find("Photo").GetComponent<RawImage>();
        Assert.True(lPhoto.gameObject.activeSelf);
        Assert.Equal("chapelle", lPhoto.texture.name);
        LayoutElement lElement = lPhoto.GetComponent<LayoutElement>();
        Assert.Equal(500, lElement.preferredWidth);
        // Height follows the texture's ratio at width 500; a 400 × 200 image would give 500 × 200
        // / 400 = 250.
        Assert.Equal(500f * lPhoto.texture.height / lPhoto.texture.width, lElement.preferredHeight);
        // With a single image the strip is hidden, so it is found by passing true to include
        // inactive objects.
        Assert.False(lFiche.GetComponentInChildren<ImageViewer>(true).gameObject.activeSelf);
        foreach (string lEmpty in new[] { "TitleLine/typeLine/type", "DescriptionBloc", "InfosServiceBloc/Colonne1", "InfosServiceBloc/Colonne2", "Ouverture_TitleAndTextBloc", "ImageAndTextGridBloc", "QRCode" })
            Assert.False(Active(lFiche, lEmpty), lEmpty);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrailSheetShowsTheHikeAndItsSimulation()
    {
        Kiosk.Boot("Jalrobex");
        FicheRando lFiche = Open<FicheRando>("/ete/randos", "Tour des crêtes");
        Kiosk.AssertReadable(lFiche);
        Assert.Equal("Tour des crêtes", Text(lFiche, "TitleLine/Title"));
        // The distance keeps a decimal comma and a smaller-sized unit in rich-text markup.
        Assert.Equal("12,5<size=40>km</size>", Text(lFiche, "InfosRandoBloc/Colonne1/DistanceBloc/DistanceContent"));
        Assert.Equal("4h30", Text(lFiche, "InfosRandoBloc/Colonne2/TimeBloc/TimeContent"));
        Assert.Equal("650m", Text(lFiche, "InfosRandoBloc/Colonne2/DeniveleBloc/DeniveleContent"));
        // Hike figures use the block text colour (0, 90, 120)/255.
        Assert.Equal(new Color(0, 90 / 255f, 120 / 255f), lFiche.transform.Find("InfosRandoBloc/Colonne1/DistanceBloc/DistanceContent").GetComponent<Text>().color);
        // The difficulty shows as four pictograms, two on and two off for Moyenne.
        Assert.Equal(new[] { "fiche_note_on", "fiche_note_on", "fiche_note_off", "fiche_note_off" }, Sprites(lFiche.transform.Find("FirstLine/DifficultyBloc/Items")));
        Assert.Equal("Moyenne", Text(lFiche, "FirstLine/DifficultyBloc/Text"));
        Assert.Equal("Jaune", Text(lFiche, "FirstLine/BalisageBloc/CompleteText"));
        // The waymark icon is tinted (1, 200/255, 0) for Jaune.
        Assert.Equal(new Color(1, 200 / 255f, 0), lFiche.transform.Find("FirstLine/BalisageBloc/Image/BalisageIcon").GetComponent<Image>().color);
        Assert.Equal("Boucle", Text(lFiche, "FirstLine/TypeTrajet_ImageAndTextEntry/Text"));
        Assert.Equal("trajet_boucle", lFiche.transform.Find("FirstLine/TypeTrajet_ImageAndTextEntry/Image").GetComponent<Image>().sprite.name);
        // No cycling type is shown for this hike, and no topo block either.
        Assert.False(Active(lFiche, "FirstLine/TypeCyclo_ImageAndTextEntry"));
        Assert.Equal("Parking du lac", Text(lFiche, "Infos/TitleAndTextBloc_Departure/Text"));
        Assert.False(Active(lFiche, "Infos/TitleAndTextBloc_Topo"));
        Assert.Equal("lac", lFiche.transform.Find("Photo").GetComponent<RawImage>().texture.name);

        // The sheet's data node also owns the track drawn on the map.
        DataNode lNode = lFiche.CurrentData;
        Assert.True(lNode.MapObject.gameObject.activeInHierarchy);
        // Opening the sheet switches the download module's object on; leaving it switches it off
        // again.
        Assert.True(BaseApplication.GetModule(out DownloadModule lDownload) && lDownload.gameObject.activeSelf);
        Assert.True(BaseApplication.GetModule(out SimulationModule lSimulation));
        Assert.True(lSimulation.mProfil.gameObject.activeInHierarchy);
        // Profil sur le terrain du monde : des altitudes différentes, dans l'échelle du graphique
        var lProfile = lSimulation.mProfil.GetComponent<Kalkin.ShaderChart>().m_Positions;
        Assert.Equal(((Track)lNode.MapObject).Points.Length, lProfile.Count);
        // More than one distinct height shows the profile follows the terrain rather than being
        // flat.
        Assert.True(lProfile.Select(p => p.y).Distinct().Count() > 1);
        // Heights are scaled to the chart, 0 to 1.
        Assert.All(lProfile, p => Assert.InRange(p.y, 0, 1));

        // Play sits in the profile panel and starts the walk, which may take up to 300 runs to
        // begin.
        Assert.True(Engine.Click(lSimulation.mProfil.transform.Find("Play").gameObject));
        Assert.True(Engine.RunUntil(() => lSimulation.isPlaying, 300));
        // While walking, the walker is parented to the simulation's own transform.
        Assert.Same(lSimulation.transform, lSimulation.walker.parent);
        // Le panneau, à côté de celui de la mobilité : le profil, Pause et Arrêter se touchent
        Kiosk.Tap(lSimulation.mProfil);
        Kiosk.Tap(lSimulation.mProfil.transform.Find("Pause"));
        // Pause is read from the SimulationModuleV2 component on the same object as
        // SimulationModule.
        Assert.True(lSimulation.GetComponent<SimulationModuleV2>().Paused);
        Kiosk.Tap(lSimulation.mProfil.transform.Find("Stop"));
        Assert.False(lSimulation.isPlaying);
        Assert.True(Engine.RunUntil(() => App.CameraMgr.alignmentCompleted, 300)); // la caméra revenue, on relance
        Assert.True(Engine.Click(lSimulation.mProfil.transform.Find("Play").gameObject));
        Assert.True(Engine.RunUntil(() => lSimulation.isPlaying, 300));
        // Going home while the walk runs must close the sheet, hide the profile, stop the walk and
        // hide the download module.
        Home();
        Assert.Null(Object.FindObjectOfType<FicheRando>());
        Assert.False(lSimulation.mProfil.gameObject.activeSelf);
        Assert.False(lSimulation.isPlaying);
        Assert.False(lDownload.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    // Le circuit liste ses POI (lignes de 60), les montre ; une ligne mène à l'url du POI (la caméra y vole). "Aller-Retour" est un aller-retour.
    // Passer d'une rando à l'autre garde le panneau de simulation, celui de la nouvelle.
    [Fact]
    public void CircuitListsItsPointsAndKeepsTheSimulationPanel()
    {
        Kiosk.Boot("Jalrobex");
        // A hike is opened first, so the circuit is reached by moving from one hike sheet to
        // another.
        Open<FicheRando>("/ete/randos", "Tour des crêtes");
        App.MenuMgr.NavigateTo("/ete/randos/circuit");
        Engine.Run(60);
        FicheCircuit lFiche = Object.FindObjectOfType<FicheCircuit>();
        Kiosk.AssertReadable(lFiche);
        Assert.Equal("Aller-retour", Text(lFiche, "FirstLine/TypeTrajet_ImageAndTextEntry/Text"));
        Assert.Equal("trajet_aller_retour", lFiche.transform.Find("FirstLine/TypeTrajet_ImageAndTextEntry/Image").GetComponent<Image>().sprite.name);
        Assert.True(BaseApplication.GetModule(out SimulationModule lSimulation));
        Assert.True(lSimulation.mProfil.gameObject.activeSelf);
        // Exactly one FicheRando is left under the menu and it is the circuit, so FicheCircuit
        // derives from FicheRando and the old hike sheet is gone.
        Assert.Same(lFiche, Assert.Single(App.MenuMgr.GetComponentsInChildren<FicheRando>()));

        Transform lRows = lFiche.transform.Find("POIContent");
        // POI rows list the circuit's children by name, in order.
        Assert.Equal(new[] { "Chapelle du Nord", "Chapelle du Sud" }, lRows.GetComponentsInChildren<SimpleMenuItem>().Select(i => i.CurrentData.Name));
        // Each POI row is 60 high.
        Assert.All(lRows.Cast<Transform>(), r => Assert.Equal(60, ((RectTransform)r).rect.height));
        // Every POI's map object is shown; the POI id names the one that fails.
        foreach (DataNode lPoint in lFiche.CurrentData.Children)
            Assert.True(lPoint.MapObject.gameObject.activeInHierarchy, lPoint.Id);
        DataNode lSouth = lFiche.CurrentData.Children[1];
        lFiche.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 0; // la liste des POI, en bas de la fiche
        Engine.Run(2);
        // Clicking the second row navigates to that POI and flies the camera to it over the next
        // 60 runs.
        Assert.True(Engine.Click(lRows.GetChild(1).gameObject));
        Engine.Run(60);
        // The camera ends within 0.01 of the position that views the southern chapel.
        Assert.True(Vector3.Distance(lSouth.MapObject.GetCamPositionToViewObject(), App.CameraMgr.transform.position) < 0.01f);
        // The circuit sheet stays open after the fly-to.
        Assert.NotNull(Object.FindObjectOfType<FicheCircuit>());
        Assert.Empty(Engine.Errors);
    }
}
