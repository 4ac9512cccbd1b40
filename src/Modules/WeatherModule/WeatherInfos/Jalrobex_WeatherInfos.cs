/*
 * Weather panel with a compact view and a full view. Init finds the child elements by path, hides
 * both panels and subscribes to the module's WeatherUpdated event. Each update fills in the
 * current temperature, icon and city, draws a profile from the first five weather entries and
 * fills one forecast row per following day. Update refreshes the date text every frame. A click on
 * the invisible button animates the panel between the two sizes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Departemental_Weather : MonoBehaviour, IWeatherMenu
{
    private Image WeatherIcon;
    private Text Temp;
    private Text City;
    private Text DateTxt;
    private RectTransform SimpleInfos;
    private RectTransform FullInfos;
    /// <summary>
    /// One entry per child of FullInfos/Forecast, in child order; row i shows day i + 1.
    /// </summary>
    private List<ForecastInfos> forecastInfo = new List<ForecastInfos>();
    private bool isSimpleView = true;
    /// <summary>
    /// Guards against starting a second SwitchView while one is running.
    /// </summary>
    private bool isAnimating = false;
    private Style currentStyle;

    public void Init(WeatherModule module)
    {
        // Style is looked up by name, not taken from the module.
        currentStyle = Style.GetStyle("Jalrobex_Weather");

        SimpleInfos = transform.Find("SimpleInfos").GetComponent<RectTransform>();
        FullInfos = transform.Find("FullInfos").GetComponent<RectTransform>();
        // Both panels stay hidden until the first update that has weather data.
        SimpleInfos.gameObject.SetActive(false);
        FullInfos.gameObject.SetActive(false);

        module.WeatherUpdated += UpdateInfo;
        WeatherIcon = transform.Find("SimpleInfos/WeatherIcon").GetComponent<Image>();
        Temp = transform.Find("SimpleInfos/Temp").GetComponent<Text>();
        City = transform.Find("SimpleInfos/City").GetComponent<Text>();
        DateTxt = transform.Find("FullInfos/Date").GetComponent<Text>();

        Transform forecast = transform.Find("FullInfos/Forecast");
        for (int i = 0; i < forecast.childCount; i++)
        {
            forecastInfo.Add(new ForecastInfos(forecast.GetChild(i)));
            // Each forecast row background gets the style's icon background color.
            forecast.transform.GetChild(i).GetComponent<Image>().color = currentStyle.GetColor(Jalrobex_WeatherStyle.IconBgColor);
        }
        

        // Panel position comes from the style as a 3D anchored position.
        GetComponent<RectTransform>().anchoredPosition3D = currentStyle.GetVec3(Jalrobex_WeatherStyle.Position);
        transform.Find("InvisibleButton").GetComponent<Button>().onClick.AddListener(() => OnClick());
    }

    private void Update()
    {
        UpdateDate();
    }

    private void UpdateDate()
    {
        DateTxt.text = System.DateTime.Now.ToString("dddd d MMMM\nHH:mm", CultureInfo.GetCultureInfo(LanguageManager.CurrentLanguage));
        // Formatted in the current language's culture, then lowercased and title-cased so that
        // each word starts with a capital.
        DateTxt.text = CultureInfo.GetCultureInfo(LanguageManager.CurrentLanguage).TextInfo.ToTitleCase(DateTxt.text.ToLower());
    }

    private void UpdateInfo(object sender, System.EventArgs e)
    {
        // Without data nothing changes, so the panels stay as they were.
        if (WeatherInfos.CurrentWeather == null)
            return;

        SimpleInfos.gameObject.SetActive(true);
        FullInfos.gameObject.SetActive(true);
        WeatherIcon.sprite = WeatherInfos.GetIcon();
        // Rounded to the nearest whole degree; e.g. 12.6 shows as "13°".
        Temp.text = (Mathf.RoundToInt(WeatherInfos.GetTempFloat()) + "°");
        City.text = WeatherInfos.CurrentWeather.cityName;
        if (currentStyle.InfoExistAndNotNullOrEmpty(Jalrobex_WeatherStyle.OverrrideCityName))
        {
            City.text = currentStyle.GetString(Jalrobex_WeatherStyle.OverrrideCityName);
        }

        //Weather Profile 
        List<WeatherInfos.Weather> profileData = new List<WeatherInfos.Weather>();
        // Takes entries 0 to 4 of weathers, so the list needs at least five entries.
        int profilSetting = 5; //We display 5 session of time in profile (0h,<>3h,6h,<>9h,12h,<>15h,18h,<>21h,0h AM)
        for(int i = 0; i < profilSetting; i++)
        {
            profileData.Add(WeatherInfos.CurrentWeather.weathers[i]);
        }

        WeatherInfos.Instance.CreateWeatherGraph(transform.Find("FullInfos/WeatherProfile").gameObject, //The object that will hold the color
                        currentStyle.GetColor(Jalrobex_WeatherStyle.lineColor), //The color of the profile line
                        currentStyle.GetSprite(Jalrobex_WeatherStyle.markupImg), //The Sprite for each highlighted session of time
                        currentStyle.GetColor(Jalrobex_WeatherStyle.markupColor), //The color of the highlights
                        profileData, //The list of Weather we want to use to create the profile
                        14, //The size in pixels of the profile 
                        0.12f, //The position in normalized values from top to bottom
                        0.11f, //The height in normalized values of the profile
                        2, //The number of highlights by Weather
                        profilSetting, //The number of Weather to use to create the profile
                        10 // The size of the image above the line in pixels (highlights)
                        );

        for (int i = 0; i < forecastInfo.Count; i++)
        {
            // Row i targets the current time plus i + 1 days; its icon comes from the entry
            // closest to that moment.
            System.DateTime time = System.DateTime.Now.AddDays((i + 1));
            WeatherInfos.Weather w = WeatherInfos.CurrentWeather.GetClosestWeather(time);
            forecastInfo[i].Day.text = time.ToString("dddd d"); 
            // Day text uses the thread's current culture for formatting, then is title-cased with
            // the language culture.
            forecastInfo[i].Day.text = CultureInfo.GetCultureInfo(LanguageManager.CurrentLanguage).TextInfo.ToTitleCase(forecastInfo[i].Day.text);
            forecastInfo[i].Icon.sprite = WeatherInfos.GetIcon(w);

            List<WeatherInfos.Weather> dayForecast = new List<WeatherInfos.Weather>();
            // Min and max are taken from every entry that falls on that calendar day.
            for(int j = 0; j < WeatherInfos.CurrentWeather.weathers.Count; j++)
            {
                if(WeatherInfos.CurrentWeather.weathers[j].Date.Date == time.Date)
                {
                    dayForecast.Add(WeatherInfos.CurrentWeather.weathers[j]);
                }
            }

            (float tempMin, float tempMax) = WeatherInfos.GetMinimumMaximumTemp(dayForecast);
            forecastInfo[i].TempMin.text = Mathf.RoundToInt(tempMin) + "°";
            forecastInfo[i].TempMax.text = Mathf.RoundToInt(tempMax) + "°";
        }
    }

    private void OnClick()
    {
        // Clicks during an animation are dropped.
        if (!isAnimating)
        {
            isAnimating = true;
            StartCoroutine(SwitchView());
        }
    }

    private IEnumerator SwitchView()
    {
        float animTime = 0.2f;
        // Target is the other view's size; e.g. from the compact view the panel grows to
        // FullInfos.sizeDelta.
        Vector2 newSize = isSimpleView ? FullInfos.sizeDelta : SimpleInfos.sizeDelta;
        UIAnim_Group anim_Group = new UIAnim_Group();
        // MoreIcon fades out when expanding and back in when collapsing.
        anim_Group.AddAnimation(new UIAnim_ChangeColor(transform.Find("SimpleInfos/MoreIcon").GetComponent<RectTransform>(), animTime, new Color(1, 1, 1, isSimpleView ? 0 : 1)));
        anim_Group.AddAnimation(new UIAnim_ChangeSize(animTime, GetComponent<RectTransform>(), newSize, InterpolationType.Lerp));
        yield return StartCoroutine(anim_Group.DoAnimation());

        // Flipped only after the animation finishes, so the next click picks the opposite size.
        isSimpleView = !isSimpleView;
        isAnimating = false;
    }

    /// <summary>
    /// References to one forecast row's children, which must be named Text, Icon, TempMin and
    /// TempMax.
    /// </summary>
    private class ForecastInfos
    {
        public Text Day { get; set; }
        public Text TempMin { get; set; }
        public Text TempMax { get; set; }
        public Image Icon { get; set; }
        public ForecastInfos(Transform father)
        {
            Day = father.Find("Text").GetComponent<Text>();
            Icon = father.Find("Icon").GetComponent<Image>();
            TempMin = father.Find("TempMin").GetComponent<Text>();
            TempMax = father.Find("TempMax").GetComponent<Text>();
        }
    }
}
