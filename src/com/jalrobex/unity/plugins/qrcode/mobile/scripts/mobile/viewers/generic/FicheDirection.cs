/*
 * Shows one direction of a transit line from a data node. It builds a header with the line badge
 * and names, plus a striped list of the direction's stop points, and registers those stops on the
 * map module with a popup for each stop that has a map object. Clicking a stop moves the camera
 * there and requests that stop area's timesheet from the mobility web service for the current or a
 * calendar-chosen date. The reply's hours and minutes for this direction are then filled into a
 * fading Timesheet panel. Two small InfosEnum descriptors mark style and data entries that refer
 * to this class under the main menu type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

/// <summary>
/// Descriptor for style entries belonging to the FicheDirection class, listed under the main menu
/// type.
/// </summary>
public class FicheDirectionStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "FicheDirection";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public FicheDirectionStyle(string name, InfosType type, string desc)
        : base(name, type, desc, null)
    {
    }
}

/// <summary>
/// Descriptor for data entries belonging to the FicheDirection class. It mirrors the style
/// descriptor apart from the enumeration type.
/// </summary>
public class FicheDirectionData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "FicheDirection";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public FicheDirectionData(string name, InfosType type, string desc)
        : base(name, type, desc, null)
    {
    }
}

public class FicheDirection : MonoBehaviour, IMenu<SimpleMenuItemStyle, SimpleMenuItemData>
{
    public DataNode CurrentData { get; set; }

    public string Url { get; set; }

    public RectTransform RectTr { get; set; }

    public bool IsPopup { get { return false; } }

    public bool IsSelected { get; set; }

    protected Style currentStyle;

    private RectTransform times;
    private UIAnimation showTimes;
    private UIAnimation hideTimes;

    /// <summary>
    /// Set after a timesheet reply that has entries has been rendered. FirstLineClicked reads it to
    /// decide between hiding the panel and navigating away.
    /// </summary>
    private bool isShowingTimes;
    /// <summary>
    /// Blocks overlapping timesheet requests. It is raised in GetTimeSheets and cleared only when
    /// OnTimesheet is called.
    /// </summary>
    private bool isRequestingTimes;
    private Calendar currentCalendar;
    /// <summary>
    /// Popups created for stops that have a map object. OnClose or OnDestroy destroys them.
    /// </summary>
    private List<StopPointPopup> mAllPoint = new List<StopPointPopup>();

    /// <summary>
    /// The last requested line and stop-area ids, kept so a date chosen in the calendar can repeat
    /// the same request.
    /// </summary>
    private string currentTimeLineId;
    private string currentTimeStopIdId;
    private DateTime currentDate;
    /// <summary>
    /// Earliest date used when no date is passed. GetTimeSheets raises DateTime.Now to this value
    /// if it is earlier.
    /// </summary>
    private DateTime limit = new DateTime(2021, 1, 4);

    /// <summary>
    /// Row counter used by CreateScheduleInfos to alternate row backgrounds. It is reset for each
    /// timesheet reply.
    /// </summary>
    private int color;

    public virtual void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        Debug.Log("init fiche dir");

        CurrentData = pData;
        currentStyle = pStyle;

        // Timesheet must be found before the animations below are built on it.
        times = transform.Find("Timesheet") as RectTransform;

        RectTr = GetComponent<RectTransform>();
        Url = pData.Url;
        RectTr.SetParent(pParent);
        RectTr.anchoredPosition = Vector3.zero;


        SetFirstLine();
        SetStopPoints();

        showTimes = new UIAnim_ChangeAlphaGroup(times, 0.3f, 1.0f, false);
        hideTimes = new UIAnim_ChangeAlphaGroup(times, 0.2f, 0.0f, false);
        // The timesheet panel starts transparent and inactive until a reply with entries arrives.
        times.GetComponent<CanvasGroup>().alpha = 0;
        times.gameObject.SetActive(false);

        DataNode tNode = null;
        DataManager tMgr = DataManager.GetInstance();
        JSONNode lpoint = CurrentData.ContentNode["stopPoints"];
        GenericMapModule<StopPoint> tMod;
        // Each stop id is looked up as a data node. Stops that are found are shown on the map only
        // when the StopPoint map module exists, and a popup is made only for stops that have a map
        // object.
        for (int pointi = 0; pointi < lpoint.Count; pointi++)
        {
            tNode = tMgr.GetNode(lpoint[pointi].Value);
            if (tNode != null && BaseApplication.GetModule(out tMod))
            {
                tMod.Show(tNode);
                if (tNode.MapObject != null)
                {
                    StopPointPopup tPop = Utils.CreateObjectWithComponent<StopPointPopup>("StopPointPopup");
                    tPop.Init(tNode, null, currentStyle);
                    mAllPoint.Add(tPop);
                }
            }
        }

        transform.Find("FirstLine").GetComponent<Button>().onClick.AddListener(FirstLineClicked);
        transform.Find("Timesheet/Date").GetComponent<Button>().onClick.AddListener(CalendarClicked);
    }

    private void CalendarClicked()
    {
        // Only one calendar can be open at a time. Further clicks do nothing while currentCalendar
        // is set.
        if (currentCalendar == null)
        {
            currentCalendar = Calendar.Create(currentDate);
            currentCalendar.Validated = CalendarValidated;
            currentCalendar.Canceled = CalendarCanceled;

            currentCalendar.transform.SetParent(this.transform);
            currentCalendar.transform.RectTransform().anchoredPosition = new Vector3(125, -170, 0);
        }
    }

    private void CalendarValidated(DateTime pTime)
    {
        // Repeats the request for the stored line and stop with the picked date, then removes the
        // calendar.
        GetTimeSheets(currentTimeLineId, currentTimeStopIdId, pTime);
        Destroy(currentCalendar.gameObject);
        currentCalendar = null;
    }

    private void CalendarCanceled()
    {
        currentCalendar = null;
    }

    private void SetFirstLine()
    {
        Transform first = transform.Find("FirstLine");

        first.Find("LineBackground").GetComponent<Image>().color = Utils.Str2Color(CurrentData.ContentNode["color"]);
        Text text = first.Find("LineBackground").GetComponentInChildren<Text>();
        text.text = CurrentData.ContentNode["lineNumber"];
        text.color = Utils.Str2Color(CurrentData.ContentNode["textColor"]);

        // The parent node is the one whose URL is the current URL without its last segment. Its
        // name is shown as the line name, and this node's name is shown as the direction.
        DataNode direction = DataManager.GetInstance().GetNode(CurrentData.Url.Substring(0, CurrentData.Url.LastIndexOf('/')));

        first.Find("LineName").GetComponent<Text>().text = direction.Name;
        first.Find("Direction").GetComponent<Text>().text = CurrentData.Name;

    }

    private void SetStopPoints()
    {
        JSONNode directions = CurrentData.ContentNode["stopPoints"];
        // Counts only the rows actually created, so the stripes alternate correctly even when some
        // ids have no node.
        int i = 0;

        Transform trans = transform.Find("Scroll View/Viewport/Content");

        for (int m = 0; m < directions.Count; m++)
        {
            DataNode tNode = DataManager.GetInstance().GetNode(directions[m].Value);

            if (tNode != null)
            {
                GameObject line = Instantiate(Resources.Load<GameObject>("StopMenuItem"));
                line.GetComponent<Image>().color = i % 2 == 0 ? Color.white : new Color(0.98f, 0.98f, 0.98f);
                line.transform.SetParent(trans);
                i++;

                line.GetComponentInChildren<Text>().text = tNode.Name;
                // tNode is declared inside the loop, so each button's lambda captures its own stop
                // node.
                line.GetComponent<Button>().onClick.AddListener(() => { StopPointClicked(tNode); });
            }
        }
    }

    void OnDestroy()
    {
        try
        {
            for (int i = 0; i < mAllPoint.Count; i++)
            {
                Destroy(mAllPoint[i].gameObject);
            }
        }
        catch
        {
        }
    }

    private void StopPointClicked(DataNode pNode)
    {
        DataNode direction = DataManager.GetInstance().GetNode(CurrentData.Url.Substring(0, CurrentData.Url.LastIndexOf('/')));
        // Read before GetTimeSheets, because that call raises isRequestingTimes. The stop label
        // changes only when this click really started a request.
        bool tAccepted = !isRequestingTimes;
        // The line id is taken from the parent node of this direction, and the stop area comes
        // from the clicked stop's content.
        GetTimeSheets(direction.Id, pNode.ContentNode["stopArea"]);

        if (pNode != null && pNode.MapObject != null)
        {
            BaseApplication.GetInstance().CameraMgr.GoTo(pNode.MapObject.GetCamPositionToViewObject(), true);
        }

        if (tAccepted)
            SetStopTxt(pNode.Name);
    }

    private void SetStopTxt(string text)
    {
        times.Find("StopAreaSelected/Text").GetComponent<Text>().text = text;
    }

    public void GetTimeSheets(string lineId, string stopId, DateTime? pDate = null)
    {
        if (isRequestingTimes)
            return;

        isRequestingTimes = true;

        currentTimeLineId = lineId;
        currentTimeStopIdId = stopId;

        if (pDate == null)
        {
            pDate = DateTime.Now;
            if (pDate < limit)
                pDate = limit;
        }

        currentDate = (DateTime)pDate;

        Transform trans = times.Find("Viewport/Content");
        // Each child is detached before Destroy. Destroy is deferred to the end of the frame, so
        // without detaching, childCount would never drop and the loop would not end.
        while (trans.childCount > 0)
        {
            GameObject child = trans.GetChild(0).gameObject;
            child.transform.SetParent(null);
            Destroy(child);
        }

        // The date is written in ISO form with a fixed +01:00 offset, then ':' and '+' are
        // percent-encoded for the query string.
        string sDate = ((DateTime)pDate).ToString("yyyy-MM-ddTHH:mm:ss+01:00");
        sDate = "&date=" + sDate.Replace(":", "%3A").Replace("+", "%2B");

        transform.Find("Timesheet/Date/Text").GetComponent<Text>().text = ((DateTime)pDate).ToString("dd MMMM yyyy");

        string endUrl = MobilityModule.preprodUrl + "/lines/{0}/stopAreas/{1}/timesheets?key=" + MobilityModule.preprodKey + sDate;

        // The production endpoint and key replace the preproduction ones only when the
        // IS_Timesheet_prod module flag is on. The flag is off by default.
        if (ConfigurationManager.GetModuleActivation("IS_Timesheet_prod", false))
            endUrl = MobilityModule.prodUrl + "/lines/{0}/stopAreas/{1}/timesheets?key=" + MobilityModule.prodKey + sDate;

        string url = string.Format(endUrl, lineId, stopId);
        StartCoroutine(WebRequestUtils.SendRequest(url, "GET", "", OnTimesheet));
    }


    public void GetSchedule(string stopId)
    {
        string endUrl = MobilityModule.preprodUrl + "/stopAreas/{0}/schedules?key=" + MobilityModule.preprodKey;

        if (ConfigurationManager.GetModuleActivation("IS_Schedules_prod", false))
            endUrl = MobilityModule.prodUrl + "/stopAreas/{0}/schedules?key=" + MobilityModule.prodKey;

        string url = string.Format(endUrl, stopId);
        StartCoroutine(WebRequestUtils.SendRequest(url, "GET", "", OnSchedule));
    }

    void OnTimesheet(bool isError, string text)
    {
        // The flag is cleared first, so a new request is possible whatever the reply contains.
        isRequestingTimes = false;

        if (BaseApplication.GetModule(out MobilityModule tMod))
        {
            var listTime = tMod.TextToTimesheetInfos(text);

            color = 0;
            Transform timeParent = times.Find("Viewport/Content");
            // An empty list leaves the panel hidden and isShowingTimes unchanged.
            if (listTime.Count != 0)
            {
                for (int i = 0; i < listTime.Count; i++)
                {
                    // Only entries whose direction matches this node's direction value are
                    // rendered.
                    if (listTime[i].Direction == CurrentData.ContentNode["direction"])
                    {
                        //MinutesByHour
                        foreach (KeyValuePair<int, List<int>> pair in listTime[i].MinutesByHour)
                        {
                            string text2 = string.Format("<b>{0}h</b>", pair.Key);

                            for (int j = 0; j < pair.Value.Count; j++)
                            {
                                text2 += "\t" + pair.Value[j].ToString("00");
                                // A row is emitted once j reaches 8, 16, 24 and so on, so the
                                // first row of an hour holds nine minutes and later rows eight.
                                // For example, 20 minutes give rows of 9, 8 and 3. After a flush,
                                // the restarted text holds only the hour label.
                                if (j != 0 && j % 8 == 0)
                                {
                                    CreateScheduleInfos(text2.Replace("</b>", "</b>\t"), timeParent);
                                    text2 = string.Format("<b>{0}h</b>", pair.Key);
                                }
                            }

                            // A leftover row exists only if a minute was appended after the last
                            // flush. The hour label alone contains no tab.
                            if (text2.Contains("\t"))
                            {
                                // The extra tab after the hour label separates it from the
                                // minutes.
                                CreateScheduleInfos(text2.Replace("</b>", "</b>\t"), timeParent);
                            }
                        }
                    }
                }

                StartCoroutine(showTimes.DoAnimation());
                isShowingTimes = true;
            }
        }
    }

    private void CreateScheduleInfos(string value, Transform timeParent)
    {
        GameObject line = Instantiate(Resources.Load<GameObject>("SchedulesLine"));
        // color is incremented after it is tested, so rows alternate white and light grey in
        // creation order.
        line.GetComponent<Image>().color = color++ % 2 == 0 ? Color.white : new Color(0.98f, 0.98f, 0.98f);
        line.transform.SetParent(timeParent);
        line.GetComponentInChildren<Text>(true).text = value;
    }

    void FirstLineClicked()
    {
        // A shown timesheet is hidden first. Only when none is shown does the header navigate two
        // URL levels up from this node.
        if (isShowingTimes)
        {
            isShowingTimes = false;
            StartCoroutine(hideTimes.DoAnimation());
        }
        else
        {
            DataNode direction = DataManager.GetInstance().GetNode(CurrentData.Url.Substring(0, CurrentData.Url.LastIndexOf('/')));

            direction = DataManager.GetInstance().GetNode(direction.Url.Substring(0, direction.Url.LastIndexOf('/')));

            BaseApplication.GetInstance().MenuMgr.NavigateTo(direction);
        }
    }

    void OnSchedule(bool isError, string text)
    {
        Debug.Log("schedule : " + text);
    }

    #region IMenu
    public virtual void Select(DataNode pNode)
    {
    }

    public virtual void Deselect(DataNode pNode)
    {
    }

    /// <summary>
    /// Each popup's OnOpen is started without being awaited, and this coroutine then yields a
    /// single frame.
    /// </summary>
    public virtual IEnumerator OnOpen()
    {
        for (int i = 0; i < mAllPoint.Count; i++)
        {
            StartCoroutine(mAllPoint[i].OnOpen());
        }
        yield return null;
    }

    /// <summary>
    /// Removes the stops from the map, destroys the popups and clears the list so OnDestroy finds
    /// nothing left to destroy, then destroys this panel.
    /// </summary>
    public virtual IEnumerator OnClose()
    {
        DataNode tNode = null;
        DataManager tMgr = DataManager.GetInstance();
        JSONNode lpoint = CurrentData.ContentNode["stopPoints"];
        GenericMapModule<StopPoint> tMod;
        for (int pointi = 0; pointi < lpoint.Count; pointi++)
        {
            tNode = tMgr.GetNode(lpoint[pointi].Value);
            if (tNode != null && BaseApplication.GetModule(out tMod))
            {
                tMod.Hide(tNode);
            }
        }

        try
        {
            for (int i = 0; i < mAllPoint.Count; i++)
            {
                Destroy(mAllPoint[i].gameObject);
            }
        }
        catch
        {
        }
        mAllPoint.Clear();
        Destroy(this.gameObject);
        yield return null;
    }
    #endregion
}
