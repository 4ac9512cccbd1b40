/*
 * Shows a full-screen weather overlay for the coming hours and days. Init stretches the root over
 * the main canvas on top of its siblings, wires a click on the root to OnClose, and styles the
 * titles and the background. It then fills up to five hourly rows from WeatherInfos, draws a graph
 * from those hourly entries, and fills one row per upcoming day. OnOpen grows the background from
 * zero and animates the root colour to half-transparent black. OnClose reverses both, faster, and
 * destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Style keys for the popup, classed at the Main menu level rather than as menu items.
/// </summary>
public class EvlalinWeatherPopupStyle : InfosEnum
{

    public override InfosEnum.EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "EvlalinWeatherPopup";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Main;
    }

    public EvlalinWeatherPopupStyle(string name, InfosType type, string desc) : base(name, type, desc)
    {
    }

    public static EvlalinWeatherPopupStyle BackgroundColor = new EvlalinWeatherPopupStyle("EvlalinWeatherPopup_BackgroundColor", InfosType.Color, "Couleur de fond");
    public static EvlalinWeatherPopupStyle lineColor = new EvlalinWeatherPopupStyle("EvlalinWeatherPopup_profil-line-color", InfosType.Color, "Couleur de la ligne du profil");
    public static EvlalinWeatherPopupStyle markupImg = new EvlalinWeatherPopupStyle("EvlalinWeatherPopup_markupImg", InfosType.Image, "(25x25) Puce affichée sur le graphe");
    public static EvlalinWeatherPopupStyle markupColor = new EvlalinWeatherPopupStyle("EvlalinWeatherPopup_markupColor", InfosType.Color, "Couleur de la puce affichée sur le graphe");
    public static EvlalinWeatherPopupStyle windIcon = new EvlalinWeatherPopupStyle("EvlalinWeatherPopup_windIcon", InfosType.Image, "(20x20) Picto pour l'information de vent");
    public static EvlalinWeatherPopupStyle TitleColor = new EvlalinWeatherPopupStyle("EvlalinWeatherPopup_titleColor", InfosType.Color, "Couleur des titres");



}
/// <summary>
/// Declares no data keys; Init takes its content from WeatherInfos and does not read the node.
/// </summary>
public class EvlalinWeatherPopupData : InfosEnum
{



    public override InfosEnum.EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "EvlalinWeatherPopup";
    }

    public override MenuType GetMenuType()
    {
        return InfosEnum.MenuType.Main;
    }

    public EvlalinWeatherPopupData(string name, InfosType type, string desc) : base(name, type, desc)
    {
        
    }





}



public class EvlalinWeatherPopup : MonoBehaviour, IMenu<EvlalinWeatherPopupStyle, EvlalinWeatherPopupData>
{

    #region IMenu implementation

    private Style currentStyle;

    private RectTransform backgroundRT;


    //Ref sur le descriptor de l'élément
    public DataNode CurrentData { get; set; }
    //Ref sur la gameobject
    public UnityEngine.RectTransform RectTr { get; set; }
    public bool IsSelected { get; set; }

    public bool IsPopup
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// Needs a Background child holding TitleNextHours, TitleNexDays, NextHoursWeather,
    /// WeatherProfile and NextDaysWeather, each found by path.
    /// </summary>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {

        currentStyle = pStyle;
        CurrentData = pDesc;

        // A click anywhere on the root's Button closes the popup.
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            StartCoroutine(OnClose());
        });

        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // Being the last sibling draws the popup above the rest of the canvas, and zero offsets
        // make it match its anchor rect.
        RectTr.SetAsLastSibling();
        RectTr.offsetMax = Vector2.zero;
        RectTr.offsetMin = Vector2.zero;

        transform.Find("Background/TitleNextHours").GetComponent<Text>().text = LanguageManager.GetValue("Weather_NextHours");
        transform.Find("Background/TitleNexDays").GetComponent<Text>().text = LanguageManager.GetValue("Weather_NextDays");

        backgroundRT = transform.Find("Background").GetComponent<RectTransform>();
        // Zero scale hides the panel until OnOpen scales it to one.
        backgroundRT.localScale = Vector3.zero;
        backgroundRT.GetComponent<Image>().color = currentStyle.GetColor(EvlalinWeatherPopupStyle.BackgroundColor);


        transform.Find("Background/TitleNextHours").GetComponent<Text>().color = currentStyle.GetColor(EvlalinWeatherPopupStyle.TitleColor);
        transform.Find("Background/TitleNexDays").GetComponent<Text>().color = currentStyle.GetColor(EvlalinWeatherPopupStyle.TitleColor);

        List<WeatherInfos.Weather> last12Hour = new List<WeatherInfos.Weather>();

        //hour
        Transform nextHourWeatherTr = transform.Find("Background/NextHoursWeather");
        // Without weather data, Init stops here, leaving the rows, the graph and the transparent
        // root colour below unset.
        if (WeatherInfos.CurrentWeather == null || WeatherInfos.CurrentWeather.weathers == null)
            return;

        // Takes at most five hourly entries. All of them go to the graph list, but only those with
        // a matching child row are displayed.
        for (int i = 0; i < 5 && i < WeatherInfos.CurrentWeather.weathers.Count; i++)
        {
            WeatherInfos.Weather weather = WeatherInfos.CurrentWeather.weathers[i];

            last12Hour.Add(weather);

            if (i < nextHourWeatherTr.childCount)
            {
                Transform nextHoursWeatherItemtr = nextHourWeatherTr.GetChild(i);
                nextHoursWeatherItemtr.Find("Icon").GetComponent<Image>().sprite = WeatherInfos.GetIcon(weather);
                nextHoursWeatherItemtr.Find("WindIcon").GetComponent<Image>().sprite = currentStyle.GetSprite(EvlalinWeatherPopupStyle.windIcon);
                // The Temp label shows the wind speed rounded by the format; for example, 12.6
                // gives "13 km/h".
                nextHoursWeatherItemtr.Find("Temp").GetComponent<Text>().text = weather.wind_speed.ToString("0 km/h");
            }
        }
        // The graph is built from the same hourly entries, using the style's line colour, marker
        // sprite and marker colour.
        WeatherInfos.Instance.CreateWeatherGraph(transform.Find("Background/WeatherProfile").gameObject, currentStyle.GetColor(EvlalinWeatherPopupStyle.lineColor), currentStyle.GetSprite(EvlalinWeatherPopupStyle.markupImg), currentStyle.GetColor(EvlalinWeatherPopupStyle.markupColor), last12Hour, 30, 0.1f, 0.09f, 3, 5, 25f);

        //day
        Transform nextDayWeatherTr = transform.Find("Background/NextDaysWeather");
        for (int i = 0; i < nextDayWeatherTr.childCount; i++)
        {
            Transform nextDaysWeatherItemtr = nextDayWeatherTr.GetChild(i);
            // Row i shows the day i+1 days ahead, using the forecast entry closest to that moment.
            DateTime day = DateTime.Now.AddDays(i+1);
            WeatherInfos.Weather weather = WeatherInfos.CurrentWeather.GetClosestWeather(day);
            // "dddd dd" gives the weekday name and the two-digit day in the current culture; the
            // first letter is then capitalised.
            nextDaysWeatherItemtr.Find("Text").GetComponent<Text>().text = Utils.UpperFirstLetter(day.ToString("dddd dd"));
            nextDaysWeatherItemtr.Find("Icon").GetComponent<Image>().sprite = WeatherInfos.GetIcon(weather);
            nextDaysWeatherItemtr.Find("Icon").GetComponent<Image>().preserveAspect = true;
            // The temperature is rounded to whole degrees; for example, 21.4 gives "21°".
            nextDaysWeatherItemtr.Find("Temp").GetComponent<Text>().text = weather.temp.ToString("0°");
            
        }

        // The root starts transparent so that OnOpen can fade it to half-opaque black.
        GetComponent<Image>().color = new Color(0,0,0,0);
        //End Day


    }


    public IEnumerator OnOpen()
    {

        // Both 0.2 s animations go into one group, and the coroutine waits for DoAnimation to
        // finish.
        UIAnim_Group lGroup = new UIAnim_Group(false);
        lGroup.AddAnimation(new UIAnim_ChangeScale(0.2F,backgroundRT,Vector3.one));
        lGroup.AddAnimation(new UIAnim_ChangeColor(RectTr,0.2F,new Color(0,0,0,0.5F),false));
        yield return lGroup.DoAnimation();

    }

    public IEnumerator OnClose()
    {
        UIAnim_Group lGroup = new UIAnim_Group(false);
        lGroup.AddAnimation(new UIAnim_ChangeScale(0.1F, backgroundRT, Vector3.zero));
        lGroup.AddAnimation(new UIAnim_ChangeColor(RectTr, 0.1F, new Color(0, 0, 0, 0), false));
        yield return lGroup.DoAnimation();
        // The popup is destroyed only after the close animations have finished.
        GameObject.Destroy(this.gameObject);
    }

    public void Select(DataNode pNode)
	{		
	}

	public void Deselect(DataNode pNode)
	{
	}

    #endregion
}
