// Traces de la carte (TrackModule, TrackBuilder) sur Jalrobex : affichage, tap sur la carte, coureur de sélection, décoration mobile, anglais, trace en plusieurs morceaux.
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots a sample content, drives frames through Engine and checks the built Track
/// objects, their meshes, selection and statistics.
/// </summary>
public class TrackTest
{
    /// <summary>
    /// Defaults to the French node; English checks pass "en" to get the separate node tree.
    /// </summary>
    static DataNode Node(string pUrl, string pLanguage = "fr") => DataManager.GetInstance().GetNode(pUrl, pLanguage);

    static void Click(string pPath)
    {
        // Paths are relative to the Jalrobex canvas clone; the click must succeed, then 30 frames
        // let the menu settle.
        Assert.True(Engine.Click(GameObject.Find("JalrobexCanvas(Clone)/" + pPath)));
        Engine.Run(30);
    }

    // La rubrique de l'accueil qui porte ce nom
    public static GameObject HomeEntry(string pName) =>
        GameObject.Find("JalrobexCanvas(Clone)/Home/FirstMenu").GetComponentsInChildren<FirstMenuItem>().First(i => i.GetComponentInChildren<Text>().text == pName).gameObject;

    // L'entrée de la liste ouverte qui porte ce nom
    public static SimpleMenuItem Entry(string pName) =>
        GameObject.Find("JalrobexCanvas(Clone)").GetComponentsInChildren<SimpleMenuItem>().First(i => i.GetComponentInChildren<Text>().text == pName);

    // Caméra au-dessus du point, puis un doigt posé et levé dessus (le TouchManager en fait un tap pour le MenuManager)
    public static void TapOnMap(Vector3 pWorldPoint)
    {
        Transform lCam = BaseApplication.GetInstance().CameraMgr.transform;
        // The camera goes 20 units up and 20 back from the point and looks at it, so the point is
        // in view before it is projected to the screen.
        lCam.position = pWorldPoint + new Vector3(0, 20, -20);
        lCam.LookAt(pWorldPoint);
        Vector2 lScreen = BaseApplication.GetInstance().CameraMgr.WorldToScreenPoint(pWorldPoint);
        foreach (TouchPhase lPhase in new[] { TouchPhase.Began, TouchPhase.Ended })
        {
            // Began and Ended are each given their own Step, so the touch handling sees two
            // frames, as it does for a real tap.
            Engine.SetTouches(new Touch { fingerId = 0, position = lScreen, phase = lPhase });
            Engine.Step();
        }
        Engine.Run(10);
    }

    static float DistanceToTrack(Vector3 pPoint, Track pTrack)
    {
        // Only the squared distance from the out parameter is used; its square root gives the
        // distance to the nearest point on the polyline.
        Mathfx.GetNearestPoint(pPoint, pTrack.Points, out float lSqrDist);
        return Mathf.Sqrt(lSqrDist);
    }

    [Fact]
    public void TrackShownThenTappedRunsTheSelector()
    {
        Kiosk.Boot("Jalrobex");
        Assert.True(Engine.Click(HomeEntry("Randonnées")));
        Engine.Run(30);
        DataNode lNode = Node("/ete/randos/tour_lac");
        Track lTrack = (Track)lNode.MapObject;
        Assert.True(lTrack.gameObject.activeInHierarchy);
        Assert.True(Node("/ete/randos/boucle").MapObject.gameObject.activeInHierarchy);
        // The track's GameObject is named after its node URL.
        Assert.Equal("/ete/randos/tour_lac", lTrack.gameObject.name);
        Assert.Equal(new Color(0, 110 / 255f, 190 / 255f), lTrack.gameObject.GetComponent<MeshRenderer>().material.color);
        Assert.Same(lTrack, lTrack.gameObject.GetComponent<PritetroSelectable>().mapObj);
        // The mesh holds three vertices per track point.
        Assert.Equal(lTrack.Points.Length * 3, lTrack.gameObject.GetComponent<MeshFilter>().mesh.vertices.Length);
        Assert.Equal(3.91f, lTrack.Distance, 2);
        // LengthInMeters is Distance × 1000, so Distance is in kilometres; for example, 3.91 gives
        // 3910 m.
        Assert.Equal(lTrack.Distance * 1000, lTrack.LengthInMeters, 0);
        // With always_display set, tour_lac survives HideAll while boucle is hidden.
        lNode.FunctionNode["always_display"] = new JSONBool(true);
        BaseApplication.GetInstance().Disp3D.HideAll();
        Assert.True(lTrack.gameObject.activeSelf);
        Assert.False(Node("/ete/randos/boucle").MapObject.gameObject.activeSelf);

        // Tapping the midpoint of segment 5–6 lands on the line itself rather than on a vertex.
        TapOnMap((lTrack.Points[5] + lTrack.Points[6]) / 2);
        Assert.True(Entry("Tour du lac").IsSelected);
        // Selecting the track spawns the selector runner, which has a trail.
        GameObject lSelector = GameObject.Find("Selector(Clone)");
        Assert.NotNull(lSelector.GetComponentInChildren<TrailRenderer>());
        Vector3 lStart = lSelector.transform.position;
        Engine.Run(60);
        Assert.NotEqual(lStart, lSelector.transform.position);
        // After 60 frames the runner has moved but stays within 0.01 of the polyline.
        Assert.True(DistanceToTrack(lSelector.transform.position, lTrack) < 0.01f);

        // Mode 2 removes the runner and fades the track to alpha 0.4; switching to mode 1 then 0
        // in the same frame leaves no runner after the step.
        lTrack.SetMode(2);
        Engine.Step();
        Assert.Null(GameObject.Find("Selector(Clone)"));
        Assert.Equal(0.4f, lTrack.gameObject.GetComponent<MeshRenderer>().material.color.a, 3);
        lTrack.SetMode(1);
        lTrack.SetMode(0);
        Engine.Step();
        Assert.Null(GameObject.Find("Selector(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DecorationMovesAlongTheTrackAndLoops()
    {
        Kiosk.Boot("Jalrobex");
        DataNode lNode = Node("/ete/randos/tour_lac");
        Track lTrack = (Track)lNode.MapObject;
        // The mover is searched with inactive objects included, since the track may not be shown
        // yet.
        MoveOnTrack lMover = lTrack.gameObject.GetComponentInChildren<MoveOnTrack>(true);
        Assert.Equal("chalet(Clone)", lMover.name);
        Assert.Equal(0.5f, lMover.percent, 2);
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;

        float lStart = lMover.percent;
        BaseApplication.GetInstance().Disp3D.ShowData(lNode);
        Engine.Run(30);
        // 40 m/s pendant une seconde
        Assert.Equal(lStart + 40 / (lTrack.Distance * 1000), lMover.percent, 4);
        Vector3 lPos = lMover.transform.position;
        // The decoration floats 20 × Scale above the line, so removing that height puts it back on
        // the track.
        Assert.True(DistanceToTrack(lPos - Vector3.up * 20 * lScale, lTrack) < 0.001f);
        Vector3 lWay = (lTrack.Points[5] - lTrack.Points[4]).normalized;
        // Its forward direction matches segment 4 → 5 to within a dot product of 0.99.
        Assert.True(Vector3.Dot(lMover.transform.forward, lWay) > 0.99f);
        Assert.True(lMover.GetComponent<Renderer>().enabled);

        // One step from 0.9999 wraps percent past the end back to near 0, still on the track.
        lMover.percent = 0.9999f;
        Engine.Step();
        Assert.True(lMover.percent < 0.01f);
        Assert.True(DistanceToTrack(lMover.transform.position - Vector3.up * 20 * lScale, lTrack) < 0.001f);

        // With the camera 8001 × Scale above the mover, its renderer is switched off.
        BaseApplication.GetInstance().CameraMgr.transform.position = lPos + Vector3.up * 8001 * lScale;
        Engine.Step();
        Assert.False(lMover.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void EnglishTracksAreAllBuiltAndSelectable()
    {
        Kiosk.Boot("Jalrobex");
        Click("LanguageSelector/InvisibleButton");
        // The first language button switches the content to English, which the "en" lookups below
        // rely on.
        Click("LanguageSelector/Languages/Button(Clone)");
        Assert.True(BaseApplication.GetModule(out TrackModule lModule));
        // All four hikes are registered in this order, keyed by their English nodes.
        Assert.Equal(new[] { "/ete/randos/tour_lac", "/ete/randos/boucle", "/ete/randos/tour_cretes", "/ete/randos/circuit" }, lModule.mAllTracks.Keys.Select(n => n.Url));
        foreach (var lPair in lModule.mAllTracks)
        {
            Assert.Same(lPair.Key, Node(lPair.Key.Url, "en"));
            // Each built object is named "duplicate", and its selectable points back to the node's
            // map object.
            Assert.Equal("duplicate", lPair.Value.name);
            Assert.Same(lPair.Key.MapObject, lPair.Value.GetComponentInChildren<PritetroSelectable>(true).mapObj);
        }
        DataNode lLoop = Node("/ete/randos/tour_lac", "en");
        MoveOnTrack lMover = lLoop.MapObject.gameObject.GetComponentInChildren<MoveOnTrack>(true);
        float lStart = lMover.percent;
        BaseApplication.GetInstance().Disp3D.ShowData(lLoop);
        Engine.Run(30);
        // The English copy moves by the same 40 m per second rule as the French one.
        Assert.Equal(lStart + 40 / (((Track)lLoop.MapObject).Distance * 1000), lMover.percent, 4);

        Assert.True(Engine.Click(HomeEntry("Hikes")));
        Engine.Run(30);
        Assert.True(Engine.Click(Entry("Lake loop").gameObject));
        Engine.Run(30);
        Assert.True(Entry("Lake loop").IsSelected);
        Assert.NotNull(GameObject.Find("Selector(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MultiTrackMergesChainedPiecesOnly()
    {
        Kiosk.Boot("Jalrobex");
        DataNode lNode = Node("/ete/randos/boucle");
        MultiTrack lMerged = (MultiTrack)lNode.MapObject;
        // The boucle pieces chain together, so they merge into one simulable line of 8 points with
        // a single mesh and no child objects.
        Assert.True(lMerged.Simulable);
        Assert.Equal(8, lMerged.Points.Length);
        Assert.Equal(1.53f, lMerged.Distance, 2);
        Assert.NotNull(lMerged.gameObject.GetComponent<MeshFilter>());
        Assert.Equal(0, lMerged.gameObject.transform.childCount);

        // The two pieces span 200 units each, with a 1000-unit gap between 200 and 1200, so they
        // cannot chain.
        JSONNode lFar = JSON.Parse("{\"type\":\"MultiLineString\",\"coordinates\":[[[0,0],[100,0],[200,0]],[[1200,0],[1300,0],[1400,0]]]}");
        MultiTrack lApart = (MultiTrack)MapObject.CreateMapObject(lFar, lNode, lNode.Behaviour.WorldStyle);
        Assert.False(lApart.Simulable);
        // Only the pieces count toward the length: 200 + 200 = 400 units, read as 0.4, with the
        // gap left out.
        Assert.Equal(0.4f, lApart.Distance, 3);
        // Unchained pieces are built as one child each, and the root gets no renderer of its own.
        GameObject lGO = lApart.CreateGameObject(null);
        Assert.Equal(2, lGO.transform.childCount);
        Assert.Null(lGO.GetComponent<Renderer>());
        // Even an unchained track spawns a selector in mode 1.
        lApart.SetMode(1);
        Engine.Step();
        Assert.NotNull(GameObject.Find("Selector(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    static Track Load(string pType, string pCoordinates)
    {
        JSONNode lGeometry = JSON.Parse("{\"type\":\"" + pType + "\",\"coordinates\":" + pCoordinates + "}");
        // Builds the track with boucle as its data node and a null style, then casts to Track;
        // MultiLineString input must therefore come back as a Track subclass.
        return (Track)MapObject.CreateMapObject(lGeometry, Node("/ete/randos/boucle"), null);
    }

    // Le terrain d'exemple de Jalrobex monte vers l'est
    [Fact]
    public void ElevationStatisticsFollowTheTerrain()
    {
        Kiosk.Boot("Jalrobex");
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        Track lUp = Load("LineString", "[[0,4400],[0.5,4400],[40000,4400],[80000,4400]]");
        // Four coordinates give three points, because the 0.5 point is dropped next to the first
        // one.
        Assert.Equal(3, lUp.Points.Length);
        // Dividing y by Scale gives unscaled heights, which the statistics below are compared
        // against.
        float lLow = lUp.Points[0].y / lScale, lHigh = lUp.Points[2].y / lScale;
        Assert.InRange(lHigh - lLow, 50f, 100f);
        // On a line that only climbs, the positive total equals the whole rise, the negative total
        // is 0, and min and max sit at the two ends.
        Assert.Equal(lHigh - lLow, lUp.CumulatedHeight_Positive, 1);
        Assert.Equal(0f, lUp.CumulatedHeight_Negative, 1);
        Assert.Equal(lLow, lUp.minAltitude, 1);
        Assert.Equal(lHigh, lUp.maxAltitude, 1);
        // 80000 coordinate units give a Distance of 80.
        Assert.Equal(80f, lUp.Distance, 1);
        Track lDown = Load("LineString", "[[80000,4400],[40000,4400],[0,4400]]");
        Assert.Equal(0f, lDown.CumulatedHeight_Positive, 1);
        // The reversed line mirrors the statistics, giving only descent.
        Assert.Equal(lLow - lHigh, lDown.CumulatedHeight_Negative, 1);

        // The 4-unit gap between 40000 and 40004 is small enough for the pieces to chain, so the
        // merged track stays simulable.
        Track lMerged = Load("MultiLineString", "[[[0,4400],[20000,4400],[40000,4400]],[[40004,4400],[60000,4400],[80000,4400]]]");
        Assert.True(lMerged.Simulable);
        Assert.Equal(lLow, lMerged.minAltitude, 1);
        Assert.Equal(lHigh, lMerged.maxAltitude, 1);
    }

    [Fact]
    public void ChairliftDrawsTwoCablesOfCappedWidth()
    {
        Kiosk.Boot("Empty");
        Track lChairlift = (Track)Node("/activites/telesiege").MapObject;
        Assert.True(lChairlift.gameObject.activeInHierarchy);
        foreach (string lName in new[] { "LineLeft", "LineRight" })
        {
            LineRenderer lLine = lChairlift.gameObject.transform.Find(lName).GetComponent<LineRenderer>();
            // Each cable has 3 positions and its own ChairliftLineSize component.
            Assert.Equal(3, lLine.positionCount);
            Assert.StartsWith("ChairliftLineMat", lLine.material.name);
            Assert.NotNull(lLine.GetComponent<ChairliftLineSize>());
        }
        LineRenderer lLeft = lChairlift.gameObject.transform.Find("LineLeft").GetComponent<LineRenderer>();

        Transform lCam = BaseApplication.GetInstance().CameraMgr.transform;
        // With the camera 1 unit above a point the width is 0.005, and at 100 units it is 0.01;
        // these are the two bounds the test expects.
        lCam.position = lChairlift.Points[1] + Vector3.up;
        Engine.Step();
        Assert.Equal(0.005f, lLeft.widthMultiplier);
        lCam.position = lChairlift.Points[1] + Vector3.up * 100;
        Engine.Step();
        Assert.Equal(0.01f, lLeft.widthMultiplier);

        // Sans ligne (Track_lineCount 0) : ni maillage ni câble, la trace garde son collider
        Style lNoLineStyle = Style.CreateStyle(JSON.Parse("{\"Track_lineCount\":0}"), lChairlift.Data, "noline");
        // With Track_lineCount at 0, CreateTrack builds no mesh and no cable children, but the
        // collider is still added.
        GameObject lNoLine = TrackBuilder.CreateTrack(lChairlift.Points, lNoLineStyle, "noline");
        Assert.Null(lNoLine.GetComponent<MeshFilter>());
        Assert.Equal(0, lNoLine.transform.childCount);
        Assert.NotNull(lNoLine.GetComponent<BoxCollider>());
    }
}
