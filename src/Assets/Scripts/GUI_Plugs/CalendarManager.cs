/*
 * Defines the style keys of a date picker and the picker itself, a Unity UI component that fills a
 * fixed grid of day cells for one month. Create builds the object and calls Init, which applies
 * colours, writes weekday headers, draws the month and wires the buttons. SetDate redraws the
 * grid; mStartDate is the date of the first cell, so a clicked cell index maps to a date by adding
 * days to it. The chosen date is reported through Validated, and Canceled fires before the object
 * destroys itself.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Colour keys for the calendar; GetRefClassName returns Calendar, the same name Create passes to
/// Style.GetStyle.
/// </summary>
public class CalendarStyle : InfosEnum
{
    public static CalendarStyle HeaderBackgroundColor = new CalendarStyle("Calendar_HeaderBgColor", InfosEnum.InfosType.Color, "Couleur du header (derrière la sélection du mois)");
    public static CalendarStyle HeaderFrontColor = new CalendarStyle("Calendar_HeaderFrontColor", InfosEnum.InfosType.Color, "Couleur du text header (mois/annee & flèche)");
    public static CalendarStyle BackgroundColor = new CalendarStyle("Calendar_BgColor", InfosEnum.InfosType.Color, "Couleur de fond de popup (derrière les jours)");
    public static CalendarStyle Day_TextColor = new CalendarStyle("Calendar_Day_TextColor", InfosEnum.InfosType.Color, "Couleur du texte des jours");
    public static CalendarStyle Day_BgColor = new CalendarStyle("Calendar_Day_BgColor", InfosEnum.InfosType.Color, "Couleur de fond des jours");
    public static CalendarStyle DayOut_TextColor = new CalendarStyle("Calendar_DayOut_TextColor", InfosEnum.InfosType.Color, "Couleur du texte des jours hors mois courant");
    public static CalendarStyle DayOut_BgColor = new CalendarStyle("Calendar_DayOut_BgColor", InfosEnum.InfosType.Color, "Couleur de fond des jours hors mois courant");
    public static CalendarStyle DaySelect_TextColor = new CalendarStyle("Calendar_DaySelect_TextColor", InfosEnum.InfosType.Color, "Couleur du texte du jour selectionné");
    public static CalendarStyle DaySelect_BgColor = new CalendarStyle("Calendar_DaySelect_BgColor", InfosEnum.InfosType.Color, "Couleur de fond du jour selectionné");

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return InfosEnum.EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Calendar";
    }

    public override InfosEnum.MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Other;
    }

    public CalendarStyle(string name, InfosEnum.InfosType type, string desc) : base(name, type, desc)
    {
    }
}
public class Calendar : MonoBehaviour
{
    public UnityAction<DateTime> Validated;
    public UnityAction Canceled;

    /// <summary>
    /// Used for weekday and month names unless Create is given another culture.
    /// </summary>
    CultureInfo culture = new CultureInfo("fr-FR");
    Style currentStyle;
    /// <summary>
    /// currentDate is the month on display, mStartDate the date of the first grid cell,
    /// mSelectedDate the date Validated reports.
    /// </summary>
    DateTime currentDate;
    DateTime mStartDate;
    DateTime mSelectedDate;

    public static Calendar Create(DateTime selectedDate, CultureInfo pInfo = null, Style pStyle = null)
    {
        Calendar lCalendar = Utils.CreateObjectWithComponent<Calendar>("Calendar");
        if (pInfo != null)
            lCalendar.culture = pInfo;
        if (pStyle == null) pStyle = Style.GetStyle("Calendar");
        lCalendar.Init(selectedDate, pStyle);
        return lCalendar;
    }

    public void Init(DateTime pDate, Style pStyle)
    {
        currentStyle = pStyle;
        // SetDate recomputes mStartDate straight after, so this value does not last.
        mSelectedDate = mStartDate = pDate;
        SetStyles();
        SetHeaders();
        SetDate(pDate);
        SetListeners();
    }

    void SetListeners()
    {
        transform.Find("MonthAndYearSelector/Previous").GetComponent<Button>().onClick.AddListener(SetPreviousMonth);
        transform.Find("MonthAndYearSelector/Next").GetComponent<Button>().onClick.AddListener(SetNextMonth);
        transform.Find("Validate").GetComponent<Button>().onClick.AddListener(ValidateClicked);
        transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(CancelClicked);

        var grid = transform.Find("DaysGrid");
        for (int i = 0; i < grid.childCount; i++)
        {
            // Copy of i for the lambda; capturing i itself would give every cell the final loop
            // value.
            var localIndex = i;
            grid.GetChild(i).GetComponentInChildren<Button>().onClick.AddListener(() => DayClicked(localIndex));
        }
    }

    void ValidateClicked()
    {
        // Does not close the calendar, unlike CancelClicked.
        Validated?.Invoke(mSelectedDate);
    }

    void CancelClicked()
    {
        Canceled?.Invoke();
        Destroy(gameObject);
    }

    void DayClicked(int index)
    {
        // Cells from the previous or next month can be picked; the displayed month stays the same
        // and the redraw only moves the highlight.
        mSelectedDate = mStartDate.AddDays(index);
        SetDate(currentDate);
    }

    void SetPreviousMonth()
    {
        SetDate(currentDate.AddMonths(-1));
    }

    void SetNextMonth()
    {
        SetDate(currentDate.AddMonths(1));
    }

    void SetStyles()
    {
        transform.Find("MonthAndYearSelector").GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.HeaderBackgroundColor);
        transform.Find("MonthAndYearSelector/Previous").GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.HeaderFrontColor);
        transform.Find("MonthAndYearSelector/Next").GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.HeaderFrontColor);
        transform.Find("MonthAndYearSelector/SelectedMonthAndYear").GetComponent<Text>().color = currentStyle.GetColor(CalendarStyle.HeaderFrontColor);

        // The Validate button takes the day-area background, with header colours for its text and
        // inner background.
        transform.Find("Validate").GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.BackgroundColor);
        transform.Find("Validate/Text").GetComponent<Text>().color = currentStyle.GetColor(CalendarStyle.HeaderFrontColor);
        transform.Find("Validate/Background").GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.HeaderBackgroundColor);

        transform.Find("DaysGrid").GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.BackgroundColor);

    }

    void SetHeaders()
    {
        // 7 December 2020 is a Monday, so header i gets the name of Monday plus i days, matching
        // the Monday-first grid; only the first three letters are kept.
        var refDate = new DateTime(2020, 12, 7);
        Transform content = transform.Find("Headers");
        for (int i = 0; i < content.childCount; i++)
        {
            var dayName = culture.DateTimeFormat.GetDayName(refDate.AddDays(i).DayOfWeek);
            dayName = Utils.UpperFirstLetter(dayName.Substring(0, 3));
            content.GetChild(i).GetComponent<Text>().text = dayName;
        }
    }

    /// <summary>
    /// Public so callers can jump to another month; the selected date is kept.
    /// </summary>
    public void SetDate(DateTime pDate)
    {
        currentDate = pDate;
        SetMonthDayForMonth();
        SetMonthAndYear();
    }

    void SetMonthAndYear()
    {
        transform.Find("MonthAndYearSelector").GetComponentInChildren<Text>().text = Utils.UpperFirstLetter(currentDate.ToString("MMMM yyyy", culture));
    }

    void SetMonthDayForMonth()
    {
        // Sunday (0) is mapped to 7 so the grid starts on the Monday on or before the 1st.
        // Example: 1 August 2021 is a Sunday, dow 7, so the first cell is 26 July; for March 2021
        // the 1st is a Monday and the first cell is 1 March.
        mStartDate = new DateTime(currentDate.Year, currentDate.Month, 1);
        int dow = (int)mStartDate.DayOfWeek;
        if (dow == 0) dow = 7;

        mStartDate = mStartDate.AddDays(-(dow) + 1);

        RectTransform content = transform.Find("DaysGrid").GetComponent<RectTransform>();
        for (int i = 0; i < content.childCount; i++)
        {
            var date = mStartDate.AddDays(i);
            var dayText = content.GetChild(i).GetComponentInChildren<Text>();
            dayText.text = date.Day.ToString();
            // Selection is matched by full date and wins over the month colours, so a selected day
            // from a neighbouring month is also highlighted in the leading or trailing cells of
            // this grid.
            if (mSelectedDate.Day == date.Day && mSelectedDate.Month == date.Month && mSelectedDate.Year == date.Year)
            {
                dayText.color = currentStyle.GetColor(CalendarStyle.DaySelect_TextColor);
                content.GetChild(i).GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.DaySelect_BgColor);
            }
            else if (date.Month == currentDate.Month)
            {
                dayText.color = currentStyle.GetColor(CalendarStyle.Day_TextColor);
                content.GetChild(i).GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.Day_BgColor);
            }
            else
            {
                // Days outside currentDate's month get the DayOut colours.
                dayText.color = currentStyle.GetColor(CalendarStyle.DayOut_TextColor);
                content.GetChild(i).GetComponent<Image>().color = currentStyle.GetColor(CalendarStyle.DayOut_BgColor);
            }

        }
    }
}
