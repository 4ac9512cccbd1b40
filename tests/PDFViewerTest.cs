// Page PDF en plein écran (PDFViewer) : le plan du village de Jalrobex, ouvert depuis l'accueil, et une page sans son JPG.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PDFViewerTest
{
    static Transform Canvas => BaseApplication.GetInstance().MainCanvas.transform;

    [Fact]
    public void VillagePlanOpensFullScreenAndATapCloses()
    {
        Kiosk.Boot("Jalrobex");
        // Picks the home menu entry whose child Text reads "Plan du village"; First throws if no
        // entry matches.
        Transform lItem = GameObject.Find("JalrobexCanvas(Clone)/Home/FirstMenu").transform.Cast<Transform>()
            .First(t => t.GetComponentInChildren<Text>().text == "Plan du village");
        Assert.True(Engine.Click(lItem.gameObject));
        PDFViewer lViewer = Canvas.GetComponentInChildren<PDFViewer>();
        // Twenty frames let the viewer load its page and stretch to the 1920×1080 canvas before
        // the checks.
        Engine.Run(20);
        Assert.Equal(new Vector2(1920, 1080), lViewer.RectTr.rect.size);
        Assert.Equal("Plan_20village", lViewer.transform.Find("Viewer/Content").GetComponent<Image>().sprite.name);
        Assert.True(Engine.Click(new Vector2(960, 540)));
        // Unity's bool conversion is false for a destroyed object, so this checks that the centre
        // tap destroyed the viewer.
        Assert.False(lViewer);
        Assert.Empty(Engine.Errors);

        BaseApplication.GetInstance().MenuMgr.CreateMenu(new DataNode("absent", "/ete/absent",
            SimpleJSON.JSON.Parse("{\"behaviour\":{\"main\":\"PDFViewer\"},\"content\":{\"pdf\":\"https://example.org/Plan%20absent.pdf\"}}"), "Absent"), Canvas);
        Engine.Step();
        // The expected message is the prefix joined to the URL as given, with %20 left encoded,
        // and no viewer stays open.
        Assert.Equal(new[] { "FileNotFoundhttps://example.org/Plan%20absent.pdf" }, Engine.Errors);
        Assert.Null(Canvas.GetComponentInChildren<PDFViewer>());
    }
}
