// Clavier tactile (FakeKeyboard) et calendrier (Calendar, TestCalendar) tels que la recherche d'itinéraire les mène.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the touch keyboard and the calendar by simulated clicks, key presses and frame steps,
/// after a Jalrobex boot.
/// </summary>
public class KeyboardCalendarTest
{
    /// <summary>
    /// The application's main canvas, where the keyboard, calendar and test objects are parented.
    /// </summary>
    static Transform Canvas => BaseApplication.GetInstance().MainCanvas.transform;

    // Le clavier est actif au démarrage dans le prefab de recherche (chantier mobilité) : Start le déclare et le cache.
    static InputField Keyboard()
    {
        Kiosk.Boot("Jalrobex");
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("FakeKeyboard"), Canvas);
        // A bare InputField with an Image, made only to receive the keyboard's text.
        InputField lField = new GameObject("Search", typeof(Image), typeof(InputField)).GetComponent<InputField>();
        lField.transform.SetParent(Canvas, false);
        Engine.Run(1);
        Assert.False(FakeKeyboard.Instance.gameObject.activeSelf);
        // Display shows the keyboard and binds it to this field; one frame later the keys can take
        // clicks.
        FakeKeyboard.Instance.Display(lField);
        Engine.Run(1);
        return lField;
    }

    /// <summary>
    /// Returns Engine.Click's result, so several keys chain with &amp;&amp; and the chain stops at
    /// the first key that did not take the click.
    /// </summary>
    static bool Key(string pName) => Engine.Click(FakeKeyboard.Instance.transform.Find(pName).gameObject);

    [Fact]
    public void KeysTypeShiftAndSpace()
    {
        InputField lField = Keyboard();
        Assert.True(FakeKeyboard.Instance.gameObject.activeSelf);
        Kiosk.AssertDrawnOn(FakeKeyboard.Instance.GetComponentsInChildren<Text>());
        // Shift applies to the next key only: A, Shift, B, Space give "Ab "; afterwards the B key
        // shows "b" again, and Enter adds no text.
        Assert.True(Key("A") && Key("TouchShift") && Key("B") && Key("Space") && Key("TouchEnter"));
        Assert.Equal("Ab ", lField.text);
        Assert.Equal("b", FakeKeyboard.Instance.transform.Find("B/Text").GetComponent<Text>().text);
        // Backspace removes the last character: "Ab " becomes "Ab".
        Assert.True(Key("TouchBackspace"));
        Assert.Equal("Ab", lField.text);
        FakeKeyboard.Instance.Hide();
        Assert.False(FakeKeyboard.Instance.gameObject.activeSelf);
    }

    // Tenue, la touche efface un caractère, puis au bout de 0,5 s un tous les 0,1 s.
    [Fact]
    public void HeldBackspaceRepeats()
    {
        InputField lField = Keyboard();
        lField.text = "ABCDEFGHIJKL";
        var lCorners = new Vector3[4];
        ((RectTransform)FakeKeyboard.Instance.transform.Find("TouchBackspace")).GetWorldCorners(lCorners);
        Vector2 lKey = (lCorners[0] + lCorners[2]) * 0.5f;
        Engine.SetMouse(lKey, true);
        // First deletion on press: 12 characters become 11 after 12 frames, then 10 after 6 more
        // as repeats start.
        Engine.Run(12);
        Assert.Equal(11, lField.text.Length);
        Engine.Run(6);
        Assert.Equal(10, lField.text.Length);
        Engine.Run(12);
        Engine.SetMouse(lKey, false);
        Engine.Run(1);
        int lLeft = lField.text.Length;
        // The range allows one repeat more or less around the release frame; no deletion follows
        // the release.
        Assert.InRange(lLeft, 6, 7);
        Engine.Run(10);
        Assert.Equal(lLeft, lField.text.Length);
    }

    [Fact]
    public void CalendarShowsMonthNavigatesAndValidates()
    {
        Kiosk.Boot("Jalrobex");
        // January 2025 starts on a Wednesday and weeks start on Monday, so cell 0 is 30 December
        // and cell 16 is 15 January, the selected day.
        Calendar lCalendar = Calendar.Create(new DateTime(2025, 1, 15));
        lCalendar.transform.SetParent(Canvas, false);
        ((RectTransform)lCalendar.transform).anchoredPosition = new Vector2(100, -540); // comme ses appelants : depuis le coin haut gauche
        DateTime? lValidated = null;
        lCalendar.Validated = d => lValidated = d;
        Engine.Run(1);
        Transform lHeaders = lCalendar.transform.Find("Headers"), lDays = lCalendar.transform.Find("DaysGrid");
        Text lTitle = lCalendar.transform.Find("MonthAndYearSelector/SelectedMonthAndYear").GetComponent<Text>();
        Assert.Equal("Lun Mar Mer Jeu Ven Sam Dim", string.Join(" ", new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(i => lHeaders.GetChild(i).GetComponent<Text>().text)));
        Assert.Equal("Janvier 2025", lTitle.text);
        Assert.Equal("30", lDays.GetChild(0).GetComponentInChildren<Text>().text);
        Style lStyle = Style.GetStyle("Calendar");
        Assert.Equal(lStyle.GetColor(CalendarStyle.DaySelect_BgColor), lDays.GetChild(16).GetComponent<Image>().color);
        Assert.Equal(lStyle.GetColor(CalendarStyle.DayOut_TextColor), lDays.GetChild(0).GetComponentInChildren<Text>().color);
        // February 2025 starts on a Saturday, so cell 0 is Monday 27 January; clicking it and
        // validating passes that date to Validated.
        Assert.True(Engine.Click(lCalendar.transform.Find("MonthAndYearSelector/Next").gameObject));
        Assert.Equal("Février 2025", lTitle.text);
        Assert.True(Engine.Click(lDays.GetChild(0).gameObject));
        Assert.True(Engine.Click(lCalendar.transform.Find("Validate").gameObject));
        Assert.Equal(new DateTime(2025, 1, 27), lValidated);

        bool lCanceled = false;
        lCalendar.Canceled = () => lCanceled = true;
        // Cancel calls Canceled and destroys the calendar, which Unity's overloaded == then
        // compares equal to null.
        Assert.True(Engine.Click(lCalendar.transform.Find("Cancel").gameObject));
        Assert.True(lCanceled && lCalendar == null);
    }

    // Banc d'essai du calendrier : flèches droite et gauche, un mois de plus ou de moins.
    [Fact]
    public void TestCalendarArrowKeysChangeMonth()
    {
        Kiosk.Boot("Jalrobex");
        // TestCalendar builds its own Calendar clone, opened on March 2021; the arrow keys then
        // move it one month at a time.
        Transform lTest = new GameObject("TestCalendar", typeof(RectTransform), typeof(TestCalendar)).transform;
        lTest.SetParent(Canvas, false);
        Engine.Run(1);
        Text lTitle = lTest.Find("Calendar(Clone)/MonthAndYearSelector/SelectedMonthAndYear").GetComponent<Text>();
        Assert.Equal("Mars 2021", lTitle.text);
        Press(KeyCode.RightArrow);
        Assert.Equal("Avril 2021", lTitle.text);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        Assert.Equal("Février 2021", lTitle.text);
    }

    /// <summary>
    /// Key down for one frame, then up for one frame, so a single press is seen.
    /// </summary>
    static void Press(KeyCode pKey)
    {
        Engine.SetKey(pKey, true);
        Engine.Step();
        Engine.SetKey(pKey, false);
        Engine.Step();
    }
}
