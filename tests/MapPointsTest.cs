// Points sur la carte : billboards (POIModule), regroupements (POIClusterModule), POI multiples, « vous êtes ici »,
// affichage par Disp3D, sélection menu ↔ carte et NamePopup, sur les contenus d'exemple de Jalrobex et Empty.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapPointsTest
{
    /// <summary>
    /// Each access calls GetInstance again, so the helpers always use the application set up by the
    /// latest Kiosk.Boot in the running test.
    /// </summary>
    static BaseApplication App => BaseApplication.GetInstance();

    static DataNode Node(string pUrl) => DataManager.GetInstance().GetNode(pUrl);

    /// <summary>
    /// Chained member access, so an unknown URL or a node without a map object fails the test with
    /// a NullReferenceException instead of an assertion.
    /// </summary>
    static GameObject Billboard(string pUrl) => Node(pUrl).MapObject.gameObject;

    /// <summary>
    /// Reads the texture name from the first MeshRenderer under the billboard, inactive ones
    /// included, so the icon of a hidden billboard can still be checked; tests compare it with
    /// names such as "poi", "poi_selected" or "wc".
    /// </summary>
    static string Icon(GameObject pBillboard) => pBillboard.GetComponentInChildren<MeshRenderer>(true).material.mainTexture.name;

    /// <summary>
    /// NavigateTo is followed by 40 frames so the menu change and the map update finish before any
    /// assertion runs.
    /// </summary>
    static void NavigateTo(string pUrl)
    {
        App.MenuMgr.NavigateTo(pUrl);
        Engine.Run(40);
    }

    // Tape sur la carte à l'endroit de l'objet, comme TouchManager le passe à MenuManager
    static void TapMap(GameObject pObject)
    {
        // Projects the object's world position to screen pixels; the conversion to Vector2 drops
        // the depth component.
        Vector2 lPosition = App.CameraMgr.WorldToScreenPoint(pObject.transform.position);
        Engine.SetMouse(lPosition, false);
        Engine.Step(); // Input.mousePosition au point tapé, comme TouchManager le voit
        // OnTouchClick is called directly with the same position, so the tap skips TouchManager
        // but reaches MenuManager exactly as it would from a real touch.
        App.MenuMgr.OnTouchClick(lPosition);
        Engine.Run(40);
    }

    /// <summary>
    /// Single throws if no active item or more than one active item has this name, so a duplicate
    /// row in the open list fails the test.
    /// </summary>
    static SimpleMenuItem Entry(string pName) =>
        App.MenuMgr.GetComponentsInChildren<SimpleMenuItem>().Single(i => i.gameObject.activeInHierarchy && i.CurrentData.Name == pName);

    // Face à la caméra, 44 unités au plus 11 px à l'écran
    static void AssertFacesTheCamera(Transform pTr)
    {
        // Forwards must differ by under 0.1 degree for the billboard to count as facing the
        // camera.
        Transform lCam = App.CameraMgr.transform;
        Assert.True(Vector3.Angle(pTr.forward, lCam.forward) < 0.1f);
        // The 44-unit offset is multiplied by lossyScale.x, so the result is the billboard's own
        // width in pixels; the 0.1 floor rejects a billboard that has collapsed to nothing, and
        // 11.01 leaves float margin over 11.
        float lPixels = (App.CameraMgr.WorldToScreenPoint(pTr.position + lCam.right * 44 * pTr.lossyScale.x) - App.CameraMgr.WorldToScreenPoint(pTr.position)).magnitude;
        Assert.InRange(lPixels, 0.1f, 11.01f);
    }

    [Fact]
    public void PatrimoineShowsItsPoints()
    {
        Kiosk.Boot("Jalrobex");
        // At boot, before any navigation, the category's billboards are not active themselves.
        Assert.False(Billboard("/ete/patrimoine/chapelle").activeSelf);
        NavigateTo("/ete/patrimoine");
        // Engine.Dump returns the screen as text, where each list row shows up as an ItemName line
        // with its quoted label.
        string lScreen = Engine.Dump();
        Assert.Contains("ItemName | \"Chapelle Saint-Jean\"", lScreen);
        Assert.Contains("ItemName | \"Belvédère\"", lScreen);
        Assert.Contains("ItemName | \"Toilettes\"", lScreen);
        foreach (string lId in new[] { "chapelle", "belvedere", "wc" })
            Assert.True(Billboard("/ete/patrimoine/" + lId).activeInHierarchy, lId);
        // Finding the billboard by this path also checks that it is named after the item and sits
        // under POIModule.
        GameObject lChapelle = GameObject.Find("POIModule/Chapelle Saint-Jean");
        Assert.Same(Billboard("/ete/patrimoine/chapelle"), lChapelle);
        Assert.Equal("poi", Icon(lChapelle));
        AssertFacesTheCamera(lChapelle.transform);
        POIModule lModule = lChapelle.GetComponentInParent<POIModule>();
        Assert.True(lModule.Preview());
        Assert.True(lModule.View());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EntryTapSelectsItsBillboard()
    {
        Kiosk.Boot("Jalrobex");
        NavigateTo("/ete/patrimoine");
        // The row is looked up again after the frames instead of reusing the clicked item, so the
        // checks apply to whatever row is active now.
        Assert.True(Engine.Click(Entry("Chapelle Saint-Jean").gameObject));
        Engine.Run(40);
        SimpleMenuItem lEntry = Entry("Chapelle Saint-Jean");
        Assert.True(lEntry.IsSelected);
        Assert.False(Entry("Belvédère").IsSelected);
        // The selected row's button normal colour becomes RGB (200, 220, 230) out of 255.
        Assert.Equal(new Color(200 / 255f, 220 / 255f, 230 / 255f), lEntry.GetComponent<UnityEngine.UI.Button>().colors.normalColor);
        Assert.Equal("poi_selected", Icon(Billboard("/ete/patrimoine/chapelle")));
        Assert.True(Billboard("/ete/patrimoine/chapelle").activeSelf); // la catégorie reste montrée
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MapTapSelectsTheEntry()
    {
        Kiosk.Boot("Jalrobex");
        NavigateTo("/ete/patrimoine");
        // The reverse path: a tap on the billboard must select the matching row and switch the
        // icon.
        TapMap(Billboard("/ete/patrimoine/chapelle"));
        Assert.True(Entry("Chapelle Saint-Jean").IsSelected);
        Assert.Equal("poi_selected", Icon(Billboard("/ete/patrimoine/chapelle")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MultiPointShowsOneBillboardPerCoordinate()
    {
        Kiosk.Boot("Jalrobex");
        NavigateTo("/ete/patrimoine");
        // MultiPoint_wc holds one child per coordinate of the toilets item.
        Transform lWc = GameObject.Find("POIModule/MultiPoints/MultiPoint_wc").transform;
        // The expected positions are the two GPS coordinates converted to world space and
        // projected vertically onto the terrain, in the same order as the children.
        Vector3[] lExpected = App.WorldMng.VerticalProjectPositionsOnTerrain(App.CoordSystem.GPSToWorld(new[] { new GPSCoords(-800, 3900), new GPSCoords(800, 4800) }));
        Assert.Equal(2, lWc.childCount);
        for (int i = 0; i < 2; i++)
        {
            Transform lPoi = lWc.GetChild(i);
            Assert.True((lPoi.position - lExpected[i]).magnitude < 0.01f, lPoi.position + " / " + lExpected[i]);
            Assert.Equal("Toilettes", lPoi.name);
            Assert.Equal("wc", Icon(lPoi.gameObject));
            Assert.Equal(Color.white, lPoi.GetComponentInChildren<MeshRenderer>().material.color); // sans MultiPoint_poi_color
            AssertFacesTheCamera(lPoi);
        }
        // Only child 1 is tapped, yet both children are then expected to show the selected icon.
        TapMap(lWc.GetChild(1).gameObject); // sélectionnés ensemble
        Assert.True(Entry("Toilettes").IsSelected);
        Assert.Equal(new[] { "poi_selected", "poi_selected" }, new[] { Icon(lWc.GetChild(0).gameObject), Icon(lWc.GetChild(1).gameObject) });
        // After the switch to English and 5 frames, the French multi-point group is no longer
        // active.
        LanguageManager.GetInstance().SetLanguage("en");
        Engine.Run(5);
        Assert.False(lWc.gameObject.activeInHierarchy);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NamePopupFollowsTheObjectAndCloses()
    {
        Kiosk.Boot("Jalrobex");
        NavigateTo("/ete/patrimoine");
        GameObject lBelvedere = Billboard("/ete/patrimoine/belvedere");
        TapMap(lBelvedere);
        NamePopup lPopup = App.MainCanvas.GetComponentInChildren<NamePopup>();
        Assert.Equal("Belvédère", lPopup.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(new Vector2(300, 60), lPopup.RectTr.rect.size);
        // The popup is anchored 60 px above the object's screen point, which equals its own 60 px
        // height.
        Assert.Equal((Vector2)App.CameraMgr.WorldToScreenPoint(lBelvedere.transform.position) + new Vector2(0, 60), lPopup.RectTr.anchoredPosition);
        // Un déplacement de la carte de plus de 10 % de la largeur de l'écran la ferme
        App.CameraMgr.Translate(-App.CameraMgr.transform.right * (lBelvedere.transform.position - App.CameraMgr.transform.position).magnitude / 2);
        // The camera moves left by half its distance to the object; the test relies on this being
        // past the closing threshold.
        Engine.Run(10);
        Assert.Null(App.MainCanvas.GetComponentInChildren<NamePopup>());
        // Ouverte depuis sa ligne, un tap la ferme
        Assert.True(Engine.Click(Entry("Belvédère").gameObject));
        Engine.Run(20);
        // A click on the popup itself closes it.
        Assert.True(Engine.Click(App.MainCanvas.GetComponentInChildren<NamePopup>().gameObject));
        Engine.Run(10);
        Assert.Null(App.MainCanvas.GetComponentInChildren<NamePopup>());
        // Elle se ferme quand l'objet est caché
        App.MenuMgr.NavigateTo("/ete/patrimoine/belvedere");
        Engine.Run(20);
        Assert.NotNull(App.MainCanvas.GetComponentInChildren<NamePopup>());
        // HideAll hides the belvedere object, and the popup closes with it.
        App.Disp3D.HideAll();
        Engine.Run(10);
        Assert.Null(App.MainCanvas.GetComponentInChildren<NamePopup>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CloseCoupleShowsAsOneClusterUntilTheCameraComesClose()
    {
        Kiosk.Boot("Empty");
        // In the Empty content, eglise and mairie are grouped into this single cluster, whose
        // Count reads 2, while lac stays on its own.
        GameObject lCluster = GameObject.Find("POIClusterModule/Cluster(Clone)");
        Assert.Contains("Count | \"2\"", Engine.Dump());
        Assert.False(Billboard("/lieux/eglise").activeSelf);
        Assert.False(Billboard("/lieux/mairie").activeSelf);
        Assert.True(Billboard("/lieux/lac").activeSelf);
        // Tapping the cluster hides it and shows both of its members.
        TapMap(lCluster);
        Assert.False(lCluster.activeSelf);
        foreach (string lUrl in new[] { "/lieux/eglise", "/lieux/mairie" }) // montrés, à l'écran
            Assert.True(Billboard(lUrl).activeSelf && App.CameraMgr.ObjectIsVisible(Billboard(lUrl).transform), App.CameraMgr.WorldToScreenPoint(Billboard(lUrl).transform.position).ToString());
        // Console output is captured to read the navigation log; finally restores it even if
        // TapMap throws.
        StringWriter lLog = new StringWriter();
        TextWriter lOut = Console.Out;
        Console.SetOut(lLog);
        try { TapMap(Billboard("/lieux/eglise")); }
        finally { Console.SetOut(lOut); }
        Assert.Contains("Navigate to : /lieux/eglise", lLog.ToString());
        // Deux pincements (doigts rapprochés) : la caméra remonte, le regroupement revient
        for (int k = 0; k < 2; k++)
        {
            // Over 11 steps of 30 px, finger 0 goes from x 560 to 860 and finger 1 from 1360 to
            // 1060 (at i = 10: 560 + 300 and 1360 − 300), so the gap shrinks from 800 to 200 px.
            for (int i = 0; i <= 10; i++)
                CameraTouchTest.Fingers((0, new Vector2(560 + 30 * i, 540), i == 0 ? TouchPhase.Began : TouchPhase.Moved), (1, new Vector2(1360 - 30 * i, 540), i == 0 ? TouchPhase.Began : TouchPhase.Moved));
            // Both fingers lift at their last positions, which ends the pinch.
            CameraTouchTest.Fingers((0, new Vector2(860, 540), TouchPhase.Ended), (1, new Vector2(1060, 540), TouchPhase.Ended));
            Engine.Run(20);
        }
        Assert.True(lCluster.activeSelf);
        Assert.Contains("Count | \"2\"", Engine.Dump());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void YouAreHereStandsAtTheKioskFacingTheCamera()
    {
        Kiosk.Boot("Empty");
        // The here marker is spawned as Here(Clone) under the YouAreHerePOI module.
        GameObject lHere = GameObject.Find("YouAreHerePOI/Here(Clone)");
        Assert.True(lHere.activeInHierarchy);
        Assert.Equal(new Vector3(260, 260, 260), lHere.transform.localScale); // YouAreHerePOI_ratio 1
        Assert.Equal("here", Icon(lHere));
        YouAreHerePOI lModule;
        // GetModule returns whether a module of this type exists and hands it back through the out
        // parameter.
        Assert.True(BaseApplication.GetModule(out lModule));
        // The module stands at ConfigurationManager.TabCoord, converted to world space and
        // projected onto the terrain.
        Assert.Equal(App.WorldMng.VerticalProjectPositionsOnTerrain(App.CoordSystem.GPSToWorld(ConfigurationManager.TabCoord)), lModule.transform.position);
        AssertFacesTheCamera(lModule.transform);
        LanguageManager.GetInstance().SetLanguage("en");
        Engine.Run(5);
        // After the switch to English the here marker stays active, while the French item text and
        // the cluster are gone.
        Assert.True(lHere.activeInHierarchy);
        Assert.DoesNotContain("Église", Engine.Dump());
        Assert.DoesNotContain("Cluster(Clone)", Engine.Dump());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HomeFliesToTheKiosk()
    {
        Kiosk.Boot("Jalrobex");
        NavigateTo("/ete/patrimoine");
        // The camera is moved 20 units right first, so the return home has a real distance to fly.
        App.CameraMgr.Translate(App.CameraMgr.transform.right * 20);
        NavigateTo("/");
        // RunUntil steps frames until the camera is back in Basic mode, failing if that takes more
        // than 2000 frames.
        Assert.True(Engine.RunUntil(() => App.CameraMgr.Mode == CamMode.Basic, 2000));
        // « vous êtes ici » au centre de la vue de la carte
        YouAreHerePOI lModule;
        Assert.True(BaseApplication.GetModule(out lModule));
        Rect lView = App.CameraMgr.RectView;
        // RectView is a fraction of the screen, so the centre is scaled by Screen size; for
        // example, x 0.25 and width 0.75 on a 1920-px screen give (0.25 + 0.375) × 1920 = 1200 px.
        Vector2 lCenter = new Vector2((lView.x + lView.width / 2) * Screen.width, (lView.y + lView.height / 2) * Screen.height);
        Assert.True(((Vector2)App.CameraMgr.WorldToScreenPoint(lModule.WorldCoordinates) - lCenter).magnitude < 2, App.CameraMgr.WorldToScreenPoint(lModule.WorldCoordinates) + " " + lCenter);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DisplayRules()
    {
        Kiosk.Boot("Empty");
        DataNode lEglise = Node("/lieux/eglise"), lLac = Node("/lieux/lac");
        // Deux styles en ligne sur la même référence gardent chacun leur image
        Assert.Equal("poi_eglise", Icon(lEglise.MapObject.gameObject));
        Assert.Equal("poi_mairie", Icon(Billboard("/lieux/mairie")));
        Assert.Equal("poi", Icon(lLac.MapObject.gameObject));
        // always_display résiste à HideAll
        lLac.FunctionNode["always_display"] = new SimpleJSON.JSONBool(true);
        App.Disp3D.HideAll();
        // After HideAll only the node flagged always_display keeps Show3D.
        Assert.True(lLac.MapObject.Show3D);
        Assert.False(lEglise.MapObject.Show3D);
        // Un membre d'un groupe n'est montré que pour ce groupe
        App.Disp3D.AddGroup("g", new System.Collections.Generic.List<DataNode> { lEglise });
        // Without the group name, ShowData leaves the group member hidden; it appears only when
        // called with "g".
        App.Disp3D.ShowData(new System.Collections.Generic.List<DataNode> { lEglise });
        Assert.False(lEglise.MapObject.Show3D);
        App.Disp3D.ShowData(new System.Collections.Generic.List<DataNode> { lEglise }, "g");
        Assert.True(lEglise.MapObject.Show3D);
        // selectable:false : un tap ne navigue pas
        Engine.Run(20);
        // The flag is set just before the tap, and the console is captured so the test can check
        // that no navigation line is written.
        lLac.FunctionNode["selectable"] = new SimpleJSON.JSONBool(false);
        StringWriter lLog = new StringWriter();
        TextWriter lOut = Console.Out;
        Console.SetOut(lLog);
        try { TapMap(lLac.MapObject.gameObject); }
        finally { Console.SetOut(lOut); }
        Assert.DoesNotContain("Navigate to", lLog.ToString());
        Assert.Empty(Engine.Errors);
    }
}
