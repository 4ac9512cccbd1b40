// Gabarit DemoCom : un bouton de carte recentre la caméra sur le centre de son univers et passe au vert ; W et S changent la saison.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DemoComShellTest
{
    /// <summary>
    /// The cube's colour shows the current season.
    /// </summary>
    static Color Cube => GameObject.Find("WorldManager/Cube").GetComponent<Renderer>().material.color;

    /// <summary>
    /// A press is one step with the key down, then one step with it up.
    /// </summary>
    static void Press(KeyCode pKey)
    {
        Engine.SetKey(pKey, true);
        Engine.Step();
        Engine.SetKey(pKey, false);
        Engine.Step();
    }

    [Fact]
    public void MapButtonCentresItsUniverseAndKeysSwitchTheSeason()
    {
        Kiosk.Boot("DemoCom");
        Transform lMaps = GameObject.Find("DemoComCanvas(Clone)/SwitchMap").transform;
        Assert.True(Engine.Click(lMaps.Find("Map1").gameObject));
        Engine.Run(5);
        // Only the clicked map, index 1, turns green.
        Assert.Equal(new[] { Color.white, Color.green, Color.white, Color.white }, new[] { 0, 1, 2, 3 }.Select(i => lMaps.GetChild(i).GetComponent<Image>().color));

        // Le centre (-300, 200) de l'univers Evlalin est à 1000 m dans l'axe de la vue
        CameraManager lCam = BaseApplication.GetInstance().CameraMgr;
        Rect lView = lCam.RectView;
        // RectView is normalised, so its centre is scaled by the screen size to get pixels.
        Ray lAxis = lCam.ScreenPointToRay(new Vector2(lView.center.x * Screen.width, lView.center.y * Screen.height));
        ICoordinatesSystem lCoords = BaseApplication.GetInstance().CoordSystem;
        // The 1000 m are multiplied by the coordinate Scale to get world units.
        Assert.True((lAxis.GetPoint(1000 * lCoords.Scale) - lCoords.GPSToWorld(new GPSCoords(-300, 200))).magnitude < 0.01f);

        Press(KeyCode.W);
        // W switches to the red season, and S brings back white.
        Assert.Equal(Color.red, Cube);
        Press(KeyCode.S);
        Assert.Equal(Color.white, Cube);
        Assert.Empty(Engine.Errors);
    }
}
