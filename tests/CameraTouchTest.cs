// Caméra et toucher : le doigt déplace, zoome et tourne la carte (Departemental, carte à droite), la boussole et le bandeau la font tourner,
// les vols vers un objet finissent en mode Basic, un appui sur la carte ouvre l'objet touché, la fenêtre sur la carte d'Evlalin.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CameraTouchTest
{
    static CameraManager Cam => BaseApplication.GetInstance().CameraMgr;

    // Une frame avec ces doigts (id, position, phase)
    internal static void Fingers(params (int id, Vector2 at, TouchPhase phase)[] pFingers)
    {
        // Each call is exactly one frame, with all listed fingers in it.
        Engine.SetTouches(pFingers.Select(f => new Touch { fingerId = f.id, position = f.at, phase = f.phase }).ToArray());
        Engine.Step();
    }

    // Glisse un doigt de pFrom à pTo en pSteps frames, puis le lève
    static void Drag(Vector2 pFrom, Vector2 pTo, int pSteps = 10)
    {
        // A drag over pSteps moves is pSteps + 2 frames, then 10 more before the caller reads the
        // camera.
        Fingers((0, pFrom, TouchPhase.Began));
        for (int i = 1; i <= pSteps; i++)
            Fingers((0, Vector2.Lerp(pFrom, pTo, i / (float)pSteps), TouchPhase.Moved));
        Fingers((0, pTo, TouchPhase.Ended));
        Engine.Run(10);
    }

    // Écart d'angle de pFrom à pTo, entre -180 et 180°
    static float Turn(float pFrom, float pTo) => (pTo - pFrom + 540) % 360 - 180;

    static Vector3 Ground(Vector2 pScreen)
    {
        BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(Cam.ScreenPointToRay(pScreen), out Vector3 lGround);
        return lGround;
    }

    [Fact]
    public void FingersPanZoomAndArrowsTurnTheMap()
    {
        Kiosk.Boot("Departemental");
        // Glisser de 200 px sur la carte : le sol pris reste sous le doigt
        Vector2 lFrom = new Vector2(1500, 540), lTo = lFrom + new Vector2(0, 200);
        Vector3 lGrabbed = Ground(lFrom), lStart = Cam.GetPos();
        Fingers((0, lFrom, TouchPhase.Began));
        for (int i = 1; i <= 10; i++)
            Fingers((0, Vector2.Lerp(lFrom, lTo, i / 10f), TouchPhase.Moved));
        // The finger is still down: the grabbed ground must stay under it before the lift.
        Engine.Run(20);
        Assert.True((Ground(lTo) - lGrabbed).magnitude < 0.01f, Ground(lTo) + " " + lGrabbed);
        Assert.True((Cam.GetPos() - lStart).magnitude > 1);
        Fingers((0, lTo, TouchPhase.Ended));

        // Un glissé commencé sur le menu ne bouge rien
        Vector3 lBefore = Cam.GetPos();
        Drag(new Vector2(500, 540), new Vector2(1500, 740));
        Assert.Equal(lBefore, Cam.GetPos());
        // Un doigt dont la position est signalée par AddIgnoredPosition (un glissé pris par l'UI) est laissé de côté jusqu'à ce qu'il se lève
        Fingers((0, lFrom, TouchPhase.Began));
        // The position is reported after Began, so the whole drag that follows is ignored.
        BaseApplication.GetInstance().TouchMng.AddIgnoredPosition(lFrom);
        for (int i = 1; i <= 10; i++)
            Fingers((0, Vector2.Lerp(lFrom, lTo, i / 10f), TouchPhase.Moved));
        Fingers((0, lTo, TouchPhase.Ended));
        Assert.Equal(lBefore, Cam.GetPos());

        // Écarter deux doigts descend la caméra, jamais sous l'altitude minimale
        for (int k = 0; k < 4; k++)
        {
            Fingers((0, new Vector2(1400, 540), TouchPhase.Began), (1, new Vector2(1600, 540), TouchPhase.Began));
            for (int i = 1; i <= 10; i++)
                Fingers((0, new Vector2(1400 - 30 * i, 540), TouchPhase.Moved), (1, new Vector2(1600 + 30 * i, 540), TouchPhase.Moved));
            Fingers((0, new Vector2(1100, 540), TouchPhase.Ended), (1, new Vector2(1900, 540), TouchPhase.Ended));
            Engine.Run(20);
            Assert.True(Cam.GetPos().y < lBefore.y && Cam.GetPos().y >= Cam.minAltitudeAboveTerrain, Cam.GetPos().ToString());
        }

        // La flèche droite tourne la vue de -1°
        float lYaw = Cam.GetRot().eulerAngles.y;
        Engine.SetKey(KeyCode.RightArrow, true);
        Engine.Step();
        Engine.SetKey(KeyCode.RightArrow, false);
        Engine.Step();
        // Turn(350, 10) = (10 − 350 + 540) % 360 − 180 = 20. Turn(10, 350) = −20. The +540 keeps
        // the % operand positive for angles in 0..360.
        Assert.Equal(-1f, Turn(lYaw, Cam.GetRot().eulerAngles.y), 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CamLimitPullsTheViewBack()
    {
        Kiosk.Boot("Departemental");
        // cam_limit : ±5000 m, soit ±39 unités sur le monde NoTerrain (1/128)
        for (int k = 0; k < 4; k++)
            Drag(new Vector2(1500, 300), new Vector2(1500, 900));
        // The limit applies to the centre on the map. The camera itself ends beyond −40.
        Assert.InRange(Cam.CamCenterOnMap().z, -39.1f, 0);
        Assert.True(Cam.GetPos().z < -40, Cam.GetPos().ToString());
    }

    [Fact]
    public void CompassAndRotatorTurnTheView()
    {
        Kiosk.Boot("Departemental");
        // Glisser la boussole (bas de l'écran, à droite) : la vue tourne autour du centre, la carte ne glisse pas
        Vector3 lCenter = Cam.CamCenterOnMap();
        float lYaw = Cam.GetRot().eulerAngles.y;
        // A 200 px drag on the compass turns the view by only 7 to 12 degrees.
        Drag(new Vector2(1600, 37), new Vector2(1400, 37));
        float lTurn = Turn(lYaw, Cam.GetRot().eulerAngles.y);
        Assert.InRange(lTurn, 7f, 12f);
        Assert.True((Cam.CamCenterOnMap() - lCenter).magnitude < 0.05f);

        // Toucher « E » : E vient au milieu de la boussole
        GameObject lEast = GameObject.Find("DepartementalMenu(Clone)/DynamicCompassModule/E");
        Assert.True(Engine.Click(lEast.transform.Find("text").gameObject));
        Engine.Run(60);
        Assert.InRange(lEast.GetComponent<RectTransform>().anchoredPosition.x, -3f, 3f);

        // Glisser le bandeau de 200 px sur 600 : la vue tourne d'un tiers du champ horizontal, l'image suit le cap
        Camera lCamera = Cam.GetCamera();
        // Horizontal field from vertical: 2·atan(tan(v/2)·aspect). For v = 60° and 16/9: tan 30° ·
        // 1.778 = 1.026, giving 2 · 45.7 = 91.5°. A third of that is 30.5°.
        float lHorizontalFov = 2 * Mathf.Atan(Mathf.Tan(lCamera.fieldOfView * Mathf.Deg2Rad / 2) * lCamera.aspect) * Mathf.Rad2Deg;
        lYaw = Cam.GetRot().eulerAngles.y;
        Drag(new Vector2(1300, 160), new Vector2(1500, 160));
        Assert.Equal(-lHorizontalFov / 3, Turn(lYaw, Cam.GetRot().eulerAngles.y), 1);
        RawImage lStrip = GameObject.Find("DepartementalMenu(Clone)/RotatorBg/RotatorImage").GetComponent<RawImage>();
        // The strip's u offset follows the heading: a yaw of 90 adds 0.25 to textureDelta.
        Assert.Equal(lStrip.GetComponent<ImageRotatorZone>().textureDelta + Cam.GetRot().eulerAngles.y / 360, lStrip.uvRect.x, 4);
        Assert.Empty(Engine.Errors);
    }

    // Ce que le programme écrit pendant pAction
    static string Logged(Action pAction)
    {
        // Console output is restored in finally, even if pAction throws.
        StringWriter lLog = new StringWriter();
        TextWriter lOut = Console.Out;
        Console.SetOut(lLog);
        try { pAction(); }
        finally { Console.SetOut(lOut); }
        return lLog.ToString();
    }

    // Appuie et relâche un doigt sans le bouger
    static string Tap(Vector2 pAt) => Logged(() =>
    {
        // Began then Ended at the same spot, with no Moved frame between, so it counts as a tap
        // and not a drag.
        Fingers((5, pAt, TouchPhase.Began));
        Fingers((5, pAt, TouchPhase.Ended));
        Engine.Run(5);
    });

    [Fact]
    public void TapOnTheMapOpensWhatIsUnderIt()
    {
        Kiosk.Boot("Empty");
        // Un POI : son url ; non sélectionnable : rien
        DataNode lLac = DataManager.GetInstance().GetNode("/lieux/lac");
        Vector2 lOnLac = Cam.WorldToScreenPoint(lLac.MapObject.gameObject.transform.position);
        // A tap that opens an object logs "Navigate to : " and its url.
        Assert.Contains("Navigate to : /lieux/lac", Tap(lOnLac));
        Assert.DoesNotContain("Navigate to", Tap(lOnLac + new Vector2(0, -150)));
        // A 60 px move is a drag, not a tap, so nothing opens.
        Assert.DoesNotContain("Navigate to", Logged(() => Drag(lOnLac, lOnLac + new Vector2(60, 0))));
        // The drag moved the camera, so the lake's screen point is taken again.
        lOnLac = Cam.WorldToScreenPoint(lLac.MapObject.gameObject.transform.position);
        lLac.FunctionNode["selectable"] = new SimpleJSON.JSONBool(false);
        Assert.DoesNotContain("Navigate to", Tap(lOnLac));

        // Un tracé (fait comme le fait DataManager, son collider comme TrackBuilder) : un appui dessus l'ouvre,
        // à 100 px de lui rien (pas de zone : le monde NoTerrain n'a pas de tuile)
        DataNode lNode = DataManager.GetInstance().GetNode("/activites");
        // At 1/128, x ±1280 gives ±10 units and 3840 gives z 30. That matches the 20-unit box at z
        // 30.
        Track lTrack = (Track)MapObject.CreateMapObject(SimpleJSON.JSON.Parse("{\"type\":\"LineString\",\"coordinates\":[[-1280,3840],[1280,3840]]}"), lNode, null);
        GameObject lTrackObject = new GameObject("Track");
        lTrackObject.transform.position = new Vector3(0, 0, 30);
        lTrackObject.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
        lTrackObject.AddComponent<PritetroSelectable>().mapObj = lTrack;
        // The point (5, 0, 30) lies inside the box, 5 units from its centre.
        Vector2 lOnTrack = Cam.WorldToScreenPoint(new Vector3(5, 0, 30));
        Assert.Contains("Navigate to : /activites", Tap(lOnTrack));
        Assert.DoesNotContain("Navigate to", Tap(lOnTrack + new Vector2(0, 100)));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FlightsEndInBasicMode()
    {
        // Departemental : « Le département » (un Point) amène la caméra au-dessus de lui, au centre de la vue (RectView) de la carte
        Kiosk.Boot("Departemental");
        Assert.True(Engine.Click(GameObject.Find("DepartementalMenu(Clone)/MainMenu/ZoneMenu/DrarimexFirstMenuSelection(Clone)/GridButton/DrarimexFirstMenuSelectionItem(Clone)")));
        Assert.True(Engine.RunUntil(() => Cam.Mode == CamMode.GoTo, 30));
        Assert.True(Engine.RunUntil(() => Cam.Mode == CamMode.Basic, 60));
        Vector3 lPoint = DataManager.GetInstance().GetNode("/departement").MapObject.WorldCoordinates;
        // The RectView centre is 0.8 · 1920 = 1536 px, 0.5 · 1080 = 540 px.
        Assert.True(((Vector2)Cam.WorldToScreenPoint(lPoint) - new Vector2(0.8f * 1920, 0.5f * 1080)).magnitude < 1);
        // POVModule (allumé) : la position d'une url est celle de son objet
        Assert.True(BaseApplication.GetModule(out POVModule lViewPoints));
        Assert.True(lViewPoints.GetPosForURL("/departement", out Vector3 lViewPoint));
        Assert.Equal(lPoint, lViewPoint);
        // A url with no map object gives no position.
        Assert.False(lViewPoints.GetPosForURL("/drarimex_offices", out lViewPoint));

        // Jalrobex : après le vol vers la chapelle (GoTo sans mode suivant), la navigation suivante passe
        Kiosk.Boot("Jalrobex");
        MenuManager lMenus = BaseApplication.GetInstance().MenuMgr;
        lMenus.NavigateTo("/ete/patrimoine");
        Engine.Run(40);
        lMenus.NavigateTo("/ete/patrimoine/chapelle");
        Assert.True(Engine.RunUntil(() => Cam.Mode == CamMode.GoTo, 30));
        Engine.Run(60);
        Assert.Equal(CamMode.Basic, Cam.Mode);
        // la chapelle reste au centre de la vue (0.2 + 0.5 / 2) : le centre de la caméra est pris sur le sol dès le démarrage
        Vector3 lChapelle = DataManager.GetInstance().GetNode("/ete/patrimoine/chapelle").MapObject.WorldCoordinates;
        // 0.45 · 1920 = 864 px, 0.45 · 1080 = 486 px.
        Assert.True(((Vector2)Cam.WorldToScreenPoint(lChapelle) - new Vector2(0.45f * 1920, 0.45f * 1080)).magnitude < 1, Cam.WorldToScreenPoint(lChapelle).ToString());
        lMenus.NavigateTo("/ete/randos");
        Engine.Run(30);
        Assert.Equal("/ete/randos", lMenus.CurrentUrl);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WindowOnTheMapTakesTheFingersInside()
    {
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        // Une fenêtre de 880 x 600 px sur l'écran portrait (1080 x 1920) : un glissé dedans déplace la carte, dehors non
        ((EvlalinMenuManager)BaseApplication.GetInstance().MenuMgr).SetMaskToViewMap(new Rect(100, 1000, 880, 600), true, 0);
        Vector3 lBefore = Cam.GetPos();
        Drag(new Vector2(540, 500), new Vector2(540, 800));
        Assert.Equal(lBefore, Cam.GetPos());
        Drag(new Vector2(540, 1100), new Vector2(540, 1400));
        Assert.True((Cam.GetPos() - lBefore).magnitude > 1, Cam.GetPos().ToString());
        Assert.Empty(Engine.Errors);
    }
}
