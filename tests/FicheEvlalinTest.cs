// Fiches d'Évlalin ouvertes en popup depuis les icônes de l'accueil : service (EvlalinSimpleFiche) avec son diaporama,
// rando (EvlalinRandoFiche) avec son profil et la simulation de SimulationModuleV2 ; Retour les ferme.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FicheEvlalinTest
{
    /// <summary>
    /// Taps the home list entry whose ItemName text equals pEntry, then runs the engine 40 times so
    /// the menu or popup it opens is in place before the next lookup.
    /// </summary>
    static void Tap(string pEntry)
    {
        Transform lList = GameObject.Find("EvlalinCanvas(Clone)/MainMenu/DynamicMenu/ScrollView").GetComponent<ScrollRect>().content;
        // First throws when no row carries that text, so a missing entry fails the test here
        // rather than at a later assertion.
        Assert.True(Engine.Click(lList.Cast<Transform>().First(t => t.Find("ItemName").GetComponent<Text>().text == pEntry).gameObject));
        Engine.Run(40);
    }

    /// <summary>
    /// Boots the Evlalin kiosk, dismisses the attract screen, taps each entry in order (list first,
    /// then sheet) and returns the first T in the scene, or null if no such sheet opened.
    /// </summary>
    static T Open<T>(params string[] pEntries) where T : Component
    {
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        foreach (string lEntry in pEntries)
            Tap(lEntry);
        return Object.FindObjectOfType<T>();
    }

    // Le bouton Retour, une popup ouverte
    static void Back()
    {
        // Clicks the breadcrumb's Back button, which closes the open popup, then lets 40 runs
        // pass.
        Assert.True(Engine.Click(GameObject.Find("EvlalinCanvas(Clone)/MainMenu/BreadcrumbPart/NavigationsButtons/Back")));
        Engine.Run(40);
    }

    static Transform Find(Component pFiche, string pPath) => pFiche.transform.Find(pPath);

    [Fact]
    public void OfficeSheetShowsContactBlocksAndSlideshow()
    {
        EvlalinSimpleFiche lFiche = Open<EvlalinSimpleFiche>("Infos pratiques", "Office de tourisme");
        Assert.Equal("Office de tourisme", Find(lFiche, "BgLeft/Title").GetComponent<Text>().text);
        Assert.Equal("1 place de la Mairie", Find(lFiche, "BgLeft/Icon_GPS/Text").GetComponent<Text>().text);
        Assert.Equal("04 50 00 00 00", Find(lFiche, "BgLeft/Icon_Phone/Text").GetComponent<Text>().text);
        // The web QR code is a generated sprite, so its texture width (512) is the only thing
        // checked about it.
        Assert.Equal(512, Find(lFiche, "BgLeft/Icon_Web/QRCode").GetComponent<Image>().sprite.texture.width);

        Transform lBlocs = Find(lFiche, "RightPart/ScrollInfos/VerticalGroup");
        Assert.Equal("Accueil, informations et billetterie.", lBlocs.Find("Description/Grid").GetComponent<Text>().text);
        // Service labels come out in grid order; with this data Equipement and Paiement have no
        // entries and stay hidden, until the second half of the test fills them.
        Assert.Equal(new[] { "Wifi", "Documentation" }, lBlocs.Find("Services/Grid").GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(2, lBlocs.Find("Langues/Grid").childCount);
        Assert.False(lBlocs.Find("Equipement").gameObject.activeSelf);
        Assert.False(lBlocs.Find("Paiement").gameObject.activeSelf);
        // Everything above must also be readable on screen, not only present in the hierarchy.
        Kiosk.AssertReadable(lFiche);

        Transform lChips = Find(lFiche, "RightPart/ImagesButtons/ImagesChipParent");
        Assert.Equal(2, lChips.childCount);
        RawImage lSecond = Find(lFiche, "RightPart/Mask/FullImage2").GetComponent<RawImage>();
        // The slideshow starts on lac in FullImage, with FullImage2 still empty.
        Assert.Equal("lac", Find(lFiche, "RightPart/Mask/FullImage").GetComponent<RawImage>().texture.name);
        Assert.Null(lSecond.texture);
        // Runs 170 times (5 × 30 + 20), long enough for the slideshow to load chapelle into
        // FullImage2 and fade it fully in (alpha 1).
        Engine.Run(5 * 30 + 20);
        Assert.Equal("chapelle", lSecond.texture.name);
        Assert.Equal(1, lSecond.color.a);
        // The second of the two chips takes the highlight colour (0, 90, 120)/255, marking
        // chapelle as the current image.
        Assert.Equal(new Color(0, 90 / 255f, 120 / 255f), lChips.GetChild(1).GetComponent<Image>().color);
        // Suivante puis Précédente, touchées, changent l'image montrée (la dernière du masque)
        Transform lMask = Find(lFiche, "RightPart/Mask");
        Kiosk.Tap(Find(lFiche, "RightPart/ImagesButtons/NextButton"));
        // With two images, Next from chapelle wraps back to lac.
        Assert.Equal("lac", lMask.GetChild(1).GetComponent<RawImage>().texture.name);
        Kiosk.AssertOnTop(Find(lFiche, "BgLeft/Icon_Web/QRCode")); // sur son fond, l'image du diaporama coupée à son cadre
        Kiosk.Tap(Find(lFiche, "RightPart/ImagesButtons/PreviousButton"));
        // Previous from lac wraps the other way, to chapelle.
        Assert.Equal("chapelle", lMask.GetChild(1).GetComponent<RawImage>().texture.name);
        Kiosk.AssertOnTop(Find(lFiche, "BgLeft/Icon_Web/QRCode"));

        Back();
        // Back destroys the sheet, not just hides it.
        Assert.Null(Object.FindObjectOfType<EvlalinSimpleFiche>());

        // Plus fournie, la fiche défile : ses blocs à part l'un de l'autre, le dernier amené au doigt dans le cadre
        SimpleJSON.JSONNode lContent = DataManager.GetInstance().GetNode("office").ContentNode;
        lContent["description"] = string.Join(" ", Enumerable.Repeat("Accueil, informations et billetterie pour le lac, la montagne et leurs sentiers.", 10));
        lContent["equipment"] = SimpleJSON.JSON.Parse("[\"Parking\",\"Toilettes\",\"Accès handicapé\",\"Consigne\"]");
        lContent["payment"] = SimpleJSON.JSON.Parse("[\"Carte bancaire\",\"Espèces\",\"Chèques vacances\"]");
        // Back left the list on screen, so one Tap reopens the sheet, and it has to be looked up
        // again because the earlier instance is gone.
        Tap("Office de tourisme");
        lFiche = Object.FindObjectOfType<EvlalinSimpleFiche>();
        Kiosk.AssertReadable(lFiche);
        Transform lLast = Find(lFiche, "RightPart/ScrollInfos/VerticalGroup/Ouvertures");
        // Ouvertures, the last block, starts wholly outside the scroll frame (visible height 0).
        Assert.Equal(0, Kiosk.Seen(lLast).height);
        // global:: is needed because this class's own static Tap method hides the Tap type.
        global::Tap.DragUp(Find(lFiche, "RightPart/ScrollInfos"), 30, 600);
        // After the drag the whole block is visible, its seen height equal to its full height to
        // one decimal place.
        Assert.Equal(((RectTransform)lLast).rect.height, Kiosk.Seen(lLast).height, 1);
        // Engine.Errors collects errors raised during the run; the test passes only if none were
        // logged.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HikeSheetShowsItsKeysAndStartsTheWalker()
    {
        // Opens the hike sheet from the Randonnées list.
        EvlalinRandoFiche lFiche = Open<EvlalinRandoFiche>("Randonnées", "Boucle des crêtes");
        string lInfos = "BgLeft/VerticalLayout/";
        Assert.Equal("6.2 km", Find(lFiche, lInfos + "Distance/Text").GetComponent<Text>().text);
        Assert.Equal("Moyenne", Find(lFiche, lInfos + "Difficulty/Text").GetComponent<Text>().text);
        Assert.Equal("Jaune", Find(lFiche, lInfos + "Markup/Text").GetComponent<Text>().text);
        Assert.Equal("fiche_balisage", Find(lFiche, lInfos + "Markup").GetComponent<Image>().sprite.name);
        Assert.Equal(512, Find(lFiche, lInfos + "GPX/QRCode").GetComponent<Image>().sprite.texture.width);
        // Opening the sheet also shows the hike's track on the map.
        Assert.True(lFiche.CurrentData.MapObject.gameObject.activeInHierarchy);
        Transform lStart = Find(lFiche, "RightPart/StartSimulation");
        Assert.True(lStart.gameObject.activeSelf);

        // GetModule reports through its bool whether the SimulationModuleV2 module exists and
        // hands it back through the out parameter.
        Assert.True(BaseApplication.GetModule(out SimulationModuleV2 lSimulation));
        Assert.True(Engine.Click(lStart.gameObject));
        // Waits up to 300 runs for the walk to be playing and the camera aligned; RunUntil's false
        // on timeout fails the test.
        Assert.True(Engine.RunUntil(() => lSimulation.isPlaying && BaseApplication.GetInstance().CameraMgr.alignmentCompleted, 300));
        Engine.Run(2);
        // While walking, the walker is parented to the simulation's own transform.
        Assert.Same(lSimulation.transform, lSimulation.walker.parent);
        // Start gives way to Pause once the walk runs.
        Assert.False(lStart.gameObject.activeSelf);
        Assert.True(Find(lFiche, "RightPart/PauseSimulation").gameObject.activeSelf);
        Text lElevation = lFiche.GetComponentsInChildren<Text>().Single(t => t.name == "ElevationText");
        Assert.Equal("0 m", lElevation.text); // NoTerrain : altitude 0
        Kiosk.AssertReadable(lFiche);
        Kiosk.AssertOnTop(Find(lFiche, lInfos + "PDF/QRCode")); // peints sur leur fond
        Kiosk.AssertOnTop(Find(lFiche, lInfos + "GPX/QRCode"));

        // Stop ends the walk at once, while the camera needs further runs to go back to Basic
        // mode.
        Assert.True(Engine.Click(Find(lFiche, "RightPart/StopSimulation").gameObject));
        Assert.False(lSimulation.isPlaying);
        Assert.True(Engine.RunUntil(() => BaseApplication.GetInstance().CameraMgr.Mode == CamMode.Basic, 100)); // retour de la caméra
        Back();
        Assert.Null(Object.FindObjectOfType<EvlalinRandoFiche>());
        // Leaving the sheet also switches the simulation module's object off.
        Assert.False(lSimulation.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }
}
