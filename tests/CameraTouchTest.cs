// Caméra et toucher : le doigt déplace, zoome et tourne la carte (Departemental, carte à droite), la boussole et le bandeau la font tourner,
// les vols vers un objet finissent en mode Basic, un appui sur la carte ouvre l'objet touché, la fenêtre sur la carte d'Evlalin.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CameraTouchTest
{
    static CameraManager Cam => BaseApplication.GetInstance().CameraMgr;

    // Une frame avec ces doigts (id, position, phase)
    static void Fingers(params (int id, Vector2 at, TouchPhase phase)[] pFingers)
    {
        Engine.SetTouches(pFingers.Select(f => new Touch { fingerId = f.id, position = f.at, phase = f.phase }).ToArray());
        Engine.Step();
    }

    // Glisse un doigt de pFrom à pTo en pSteps frames, puis le lève
    static void Drag(Vector2 pFrom, Vector2 pTo, int pSteps = 10)
    {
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
        Engine.Run(20);
        Assert.True((Ground(lTo) - lGrabbed).magnitude < 0.01f, Ground(lTo) + " " + lGrabbed);
        Assert.True((Cam.GetPos() - lStart).magnitude > 10);
        Fingers((0, lTo, TouchPhase.Ended));

        // Un glissé commencé sur le menu ne bouge rien
        Vector3 lBefore = Cam.GetPos();
        Drag(new Vector2(500, 540), new Vector2(1500, 740));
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
        float lHorizontalFov = 2 * Mathf.Atan(Mathf.Tan(lCamera.fieldOfView * Mathf.Deg2Rad / 2) * lCamera.aspect) * Mathf.Rad2Deg;
        lYaw = Cam.GetRot().eulerAngles.y;
        Drag(new Vector2(1300, 160), new Vector2(1500, 160));
        Assert.Equal(-lHorizontalFov / 3, Turn(lYaw, Cam.GetRot().eulerAngles.y), 1);
        RawImage lStrip = GameObject.Find("DepartementalMenu(Clone)/RotatorBg/RotatorImage").GetComponent<RawImage>();
        Assert.Equal(lStrip.GetComponent<ImageRotatorZone>().textureDelta + Cam.GetRot().eulerAngles.y / 360, lStrip.uvRect.x, 4);
        Assert.Empty(Engine.Errors);
    }
}
