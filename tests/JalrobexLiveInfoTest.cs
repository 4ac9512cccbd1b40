// Jalrobex : boutons des infos utiles et des webcams, popup d'une webcam, pistes ouvertes/fermées (flux local), journal d'usage.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Kiosk;

/// <summary>
/// Tests that boot the Jalrobex template and drive its useful-info and webcam buttons, the webcam
/// popup, the ski open/close list and the daily stats file, mostly through Kiosk.Tap, which clicks
/// and then runs 30 frames.
/// </summary>
public class JalrobexLiveInfoTest
{
    /// <summary>
    /// Looked up on every access rather than cached, so each test reaches the canvas created by its
    /// own Boot.
    /// </summary>
    static Transform Canvas => GameObject.Find("JalrobexCanvas(Clone)").transform;

    /// <summary>
    /// Sprite name of the Image on the given transform; a missing Image or sprite ends the test
    /// with an exception rather than a failed assertion.
    /// </summary>
    static string Sprite(Transform pImage) => pImage.GetComponent<Image>().sprite.name;

    /// <summary>
    /// The map object of a data node found by its URL; the tests read its activeSelf to see which
    /// pins a button has shown.
    /// </summary>
    static GameObject Pin(string pUrl) => DataManager.GetInstance().GetNode(pUrl).MapObject.gameObject;

    [Fact]
    public void UsefulInfoButtonShowsAndHidesItsGroup()
    {
        Kiosk.Boot("Jalrobex");
        Transform lButton = Canvas.Find("Jalrobex_UsefullInfos(Clone)");
        // The module is fetched so its IsShowAll flag can be checked alongside the icon and the
        // pins.
        BaseApplication.GetModule(out UsefullInfoModule lModule);
        Assert.Equal("usefull_off", Sprite(lButton.Find("Icon")));
        Assert.False(Pin("/usefullInfos/office").activeSelf);
        Tap(lButton);
        Assert.Equal("usefull_on", Sprite(lButton.Find("Icon")));
        Assert.True(lModule.IsShowAll);
        Assert.True(Pin("/usefullInfos/office").activeSelf);
        // Showing the useful-info group leaves the webcam pins hidden, so the two groups switch
        // independently.
        Assert.False(Pin("/webcams/cam_col").activeSelf);
        Tap(lButton);
        Assert.Equal("usefull_off", Sprite(lButton.Find("Icon")));
        Assert.False(lModule.IsShowAll);
        Assert.False(Pin("/usefullInfos/office").activeSelf);
    }

    [Fact]
    public void WebcamButtonSwapsItsIcon()
    {
        Kiosk.Boot("Jalrobex");
        Transform lButton = Canvas.Find("Webcams");
        Assert.Equal("webcam_off", Sprite(lButton));
        Tap(lButton);
        Assert.Equal("webcam_on", Sprite(lButton));
        Assert.True(Pin("/webcams/cam_lac").activeSelf);
        Tap(lButton);
        Assert.Equal("webcam_off", Sprite(lButton));
        Assert.False(Pin("/webcams/cam_lac").activeSelf);
    }

    [Fact]
    public void WebcamPinTapOpensItsImageFullScreenThenHides()
    {
        Kiosk.Boot("Jalrobex");
        Tap(Canvas.Find("Webcams"));
        BaseApplication lApp = BaseApplication.GetInstance();
        // The pin's world position is projected to screen, and the pointer is placed there with
        // the button up for one frame before the map tap is delivered directly.
        Vector2 lPin = lApp.CameraMgr.WorldToScreenPoint(Pin("/webcams/cam_col").transform.position);
        Engine.SetMouse(lPin, false);
        Engine.Step();
        lApp.MenuMgr.OnTouchClick(lPin); // tape sur la carte, comme TouchManager le passe à MenuManager
        WebcamPopup lPopup = null;
        // Waits up to 300 frames for a WebcamPopup whose PanoImg is enabled; the condition also
        // stores the popup in lPopup for the checks that follow.
        Assert.True(Engine.RunUntil(() => (lPopup = UnityEngine.Object.FindObjectOfType<WebcamPopup>()) != null && lPopup.PanoImg.enabled, 300));
        Assert.Equal("Webcam du col", lPopup.GetComponentInChildren<Text>().text);
        Assert.Equal(new Vector2(1024, 576), lPopup.PanoImg.rectTransform.rect.size); // 64×36 px : 576 × 16/9
        // Tapping the popup's third child enlarges it to 1920×1080, the image then filling that
        // width; it is tapped once more before the popup is closed.
        Tap(lPopup.transform.GetChild(2));
        Assert.Equal(new Vector2(1920, 1080), ((RectTransform)lPopup.transform.GetChild(2)).rect.size);
        Assert.Equal(1920, lPopup.PanoImg.rectTransform.rect.width, 1);
        Tap(lPopup.transform.GetChild(2));
        // A click near the bottom-left corner of the screen, then 5 frames, leaves the popup
        // inactive.
        Assert.True(Engine.Click(new Vector2(40, 40)));
        Engine.Run(5);
        Assert.False(lPopup.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SkiListShowsTheFeedAndKeepsOnlyOpenRows()
    {
        Kiosk.Boot("Jalrobex");
        // Switching the season first makes the first entry of the first menu open the ski list.
        Tap(Canvas.Find("Home/SeasonToggle"));
        Tap(Canvas.Find("Home/FirstMenu").GetChild(0));
        Transform lList = UnityEngine.Object.FindObjectOfType<OpenCloseListMenu>().transform;
        // First row whose ItemName text matches; a missing name throws from First.
        Transform Row(string pName) => lList.Cast<Transform>().First(r => r.Find("ItemName").GetComponent<Text>().text == pName);
        // Four cases: an open row, a closed row, a row of unknown status and a row with no status
        // at all.
        Transform lOpen = Row("Piste des Marmottes"), lClosed = Row("Télésiège des Érables"), lUnknown = Row("Téléski des Chamois"), lPlain = Row("Forfaits");
        Assert.Equal(Color.green, lOpen.Find("OpenClose").GetComponent<Image>().color);
        Assert.Equal(Color.red, lClosed.Find("OpenClose").GetComponent<Image>().color); // id \u-échappé dans le flux
        // A row of unknown status hides its OpenClose dot and gets no indicator clone.
        Assert.False(lUnknown.Find("OpenClose").gameObject.activeSelf);
        Assert.Equal("Open", Sprite(lOpen.Find("OpenCloseIndicator(Clone)")));
        Assert.Equal("Closed", Sprite(lClosed.Find("OpenCloseIndicator(Clone)")));
        Assert.Null(lUnknown.Find("OpenCloseIndicator(Clone)"));

        Transform lToggle = lList.parent.Find("OpenAllButton_Breadcrumb/Toggle");
        Tap(lToggle);
        // The toggle keeps only the open row; rows without a known open status, including the
        // plain one, are hidden, and a second tap shows them all again.
        Assert.Equal(new[] { true, false, false, false }, new[] { lOpen, lClosed, lUnknown, lPlain }.Select(r => r.gameObject.activeSelf));
        Tap(lToggle);
        Assert.All(new[] { lOpen, lClosed, lUnknown, lPlain }, r => Assert.True(r.gameObject.activeSelf));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EachNavigationAddsAStatsLine()
    {
        Kiosk.Boot("Jalrobex");
        // Today's stats file, named with yyyyMMdd, two directories above streamingAssetsPath;
        // counting its lines first lets the test look only at lines added by this run.
        string lFile = Path.Combine(Application.streamingAssetsPath, "../../Stats/stats_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        int lBefore = File.Exists(lFile) ? File.ReadAllLines(lFile).Length : 0;
        Tap(Canvas.Find("Home/FirstMenu").GetChild(0));
        Tap(Canvas.Find("Menu/NavigationButtons/HomeButton"));
        string[] lNew = File.ReadAllLines(lFile).Skip(lBefore).ToArray();
        Assert.Equal(2, lNew.Length);
        // A yyyy/MM/dd-HH:mm:ss stamp, then semicolon-separated fields ending with the URL, the
        // action "consultation" and the tab title.
        Assert.Matches(@"^\d{4}/\d\d/\d\d-\d\d:\d\d:\d\d;randos;randos;/ete/randos;consultation;Randonnées$", lNew[0]);
        // Going home logs the same shape with empty leading fields, URL "/" and an empty title.
        Assert.EndsWith(";;;/;consultation;", lNew[1]);
    }
}
