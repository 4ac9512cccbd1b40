// Carte papier de Jalrobex (PDFModule, MapViewer) : tuiles téléchargées en zip au démarrage, bouton de l'accueil, visionneuse zoomable.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PaperMapTest
{
    static Transform Canvas => BaseApplication.GetInstance().MainCanvas.transform;

    // Le bouton du dessus (PDFModule est installé deux fois, ses deux boutons se superposent).
    static GameObject MapButton() => Canvas.Cast<Transform>().Last(t => t.name == "MapButton(Clone)").gameObject;

    static void Pinch(float pLeft, float pRight)
    {
        // Both fingers sit on row 900, and ids 0 and 1 let the viewer track the horizontal gap
        // between them.
        Engine.SetTouches(new Touch { fingerId = 0, position = new Vector2(pLeft, 900) }, new Touch { fingerId = 1, position = new Vector2(pRight, 900) });
        Engine.Step();
    }

    [Fact]
    public void MapButtonOpensTheTiledMap()
    {
        string lMedias = Path.Combine(Application.streamingAssetsPath, "medias");
        // Deleting the extracted tiles forces Boot to fetch and unpack the zip again, so the next
        // check sees a fresh extraction.
        if (Directory.Exists(Path.Combine(lMedias, "carte")))
            Directory.Delete(Path.Combine(lMedias, "carte"), true);
        Kiosk.Boot("Jalrobex");
        Assert.True(File.Exists(Path.Combine(lMedias, "carte", "0_2048.png")));

        Assert.True(Engine.Click(MapButton()));
        MapViewer lViewer = Canvas.GetComponentInChildren<MapViewer>();
        Assert.True(Engine.RunUntil(() => lViewer.transform.Find("Viewer/LoadingImg") == null, 60));
        RectTransform lContent = (RectTransform)lViewer.transform.Find("Viewer/Content");
        // Two tiles in one row, each 2048 wide, give the 4096×2048 content size checked below.
        Assert.Equal(new[] { "0_0", "0_1" }, lContent.Cast<Transform>().Select(t => t.name));
        Assert.Equal("0_2048", lContent.Find("0_1").GetComponent<RawImage>().texture.name);
        Assert.Equal(new Vector2(4096, 2048), lContent.sizeDelta);
        Assert.Equal(new Vector2(1920, 1080), lViewer.RectTr.rect.size);
        Assert.Equal(0.1f, lContent.localScale.x, 4);

        // Pincement : le zoom suit l'écart des doigts, borné à [0.02, 0.2] pour deux colonnes.
        Pinch(900, 1000);
        // The gap triples from 100 to 300 pixels, which would take the zoom from 0.1 to 0.3; the
        // expected result is the 0.2 cap.
        Pinch(800, 1100);
        Assert.Equal(0.2f, lContent.localScale.x, 4);
        // A 10-pixel gap would shrink the zoom far below the floor, so 0.02 is expected.
        Pinch(945, 955);
        Assert.Equal(0.02f, lContent.localScale.x, 4);
        // Lifting both fingers ends the pinch before the button is tapped again.
        Engine.SetTouches();
        Engine.Step();

        // A second tap on the same button closes the viewer.
        Assert.True(Engine.Click(MapButton()));
        Assert.Null(Canvas.GetComponentInChildren<MapViewer>());
        Assert.True(Engine.Click(GameObject.Find("JalrobexCanvas(Clone)/Home/FirstMenu/FirstMenuItem(Clone)")));
        Engine.Run(30);
        // Once the first home menu item is opened, the map button is expected to be hidden without
        // any error.
        Assert.False(MapButton().activeSelf);
        Assert.Empty(Engine.Errors);
    }
}
