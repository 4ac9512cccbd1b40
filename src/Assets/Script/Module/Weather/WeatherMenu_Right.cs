/*
 * Drives a right-hand weather panel. It collapses to a small quick-info strip and expands to a
 * full body with a header, a description, a weather graph and four daily forecasts. Awake finds
 * every UI element by fixed hierarchy paths and builds paired open and close animations, and Start
 * wires the click and starts the refresh loop. UpdateInfo reads the shared WeatherInfos state on
 * each pass: it fills the strip every time and the body only while it is active, then schedules
 * itself again. OpenCloseWeatherPanel uses isAnimating to ignore clicks during the 0.2 second
 * transitions, and it restarts the refresh on opening so the body is filled at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeatherMenu_Right : MonoBehaviour, IWeatherMenu
{
    /// <summary>
    /// True from a click until the 0.2 second open or close coroutine finishes; clicks during that
    /// time are dropped.
    /// </summary>
    private bool isAnimating;
    /// <summary>
    /// Handle of the latest UpdateInfo coroutine. Each pass replaces it with the coroutine it
    /// spawns, so stopping this handle cancels the pending wait.
    /// </summary>
    private Coroutine updateRoutine;

    //Style
    private Style WeatherStyle;

    //Menu Quick infos
    private Image QuickInfos_ArrowIcon;
    private Image QuickInfo_Main;
    private Text QuickInfo_Temp;
    private Text QuickInfo_Wind;
    private RectTransform QuickInfo_WindRot;

    //Bodies
    private GameObject Body;
    private GameObject ProfilMeteo;
    private Text Title;
    private Text TitleDate;
    private Text Description;

    //Previsions
    private Text Previsions_D1_day;
    private Image Previsions_D1_icon;
    private Text Previsions_D1_temp;

    private Text Previsions_D2_day;
    private Image Previsions_D2_icon;
    private Text Previsions_D2_temp;

    private Text Previsions_D3_day;
    private Image Previsions_D3_icon;
    private Text Previsions_D3_temp;

    private Text Previsions_D4_day;
    private Image Previsions_D4_icon;
    private Text Previsions_D4_temp;

    /// <summary>
    /// Animations started together on open and on close; each list gets one arrow rotation and one
    /// resize, each lasting 0.2 seconds.
    /// </summary>
    private List<UIAnimation> Open = new List<UIAnimation>();
    private List<UIAnimation> Close = new List<UIAnimation>();

    void Awake()
    {
        //Style
        WeatherStyle = Style.GetStyle("WeatherModule");

        // Transform.Find returns null for a missing path, so a renamed child in the prefab makes
        // the GetComponent calls here throw.
        QuickInfos_ArrowIcon = transform.Find("Iceberg/Arrow/Image").GetComponent<Image>();

        Transform QuickInfos = transform.Find("Iceberg/QuickInfos");
        QuickInfo_Main = QuickInfos.Find("Main").GetComponentInChildren<Image>();
        QuickInfo_Temp = QuickInfos.Find("Temp").GetComponentInChildren<Text>();
        QuickInfo_Wind = QuickInfos.Find("Wind").GetComponentInChildren<Text>();
        QuickInfo_WindRot = QuickInfos.Find("Wind/Vertical/Rose/Direction").GetComponentInChildren<RectTransform>();

        Body = transform.Find("Body").gameObject;
        ProfilMeteo = Body.transform.Find("Profil/ProfilMeteo").gameObject;

        Title = Body.transform.Find("Header/Title").GetComponent<Text>();
        TitleDate = Body.transform.Find("Header/Date").GetComponent<Text>();
        Description = Body.transform.Find("Description").GetComponent<Text>();

        Transform Tomorrow = Body.transform.Find("Previsions/Tomorrow");
        Previsions_D1_day = Tomorrow.Find("Text").GetComponent<Text>();
        Previsions_D1_icon = Tomorrow.Find("Icon").GetComponent<Image>();
        Previsions_D1_temp = Tomorrow.Find("Temp").GetComponent<Text>();

        Transform DayAfterTomorrow = Body.transform.Find("Previsions/DayAfterTomorrow");
        Previsions_D2_day = DayAfterTomorrow.Find("Text").GetComponent<Text>();
        Previsions_D2_icon = DayAfterTomorrow.Find("Icon").GetComponent<Image>();
        Previsions_D2_temp = DayAfterTomorrow.Find("Temp").GetComponent<Text>();

        Transform DPlus3 = Body.transform.Find("Previsions/D+3");
        Previsions_D3_day = DPlus3.Find("Text").GetComponent<Text>();
        Previsions_D3_icon = DPlus3.Find("Icon").GetComponent<Image>();
        Previsions_D3_temp = DPlus3.Find("Temp").GetComponent<Text>();

        Transform DPlus4 = Body.transform.Find("Previsions/D+4");
        Previsions_D4_day = DPlus4.Find("Text").GetComponent<Text>();
        Previsions_D4_icon = DPlus4.Find("Icon").GetComponent<Image>();
        Previsions_D4_temp = DPlus4.Find("Temp").GetComponent<Text>();

        // Target vectors handed to the resize animations for the expanded and the collapsed state.
        Vector2 ExtendPos = new Vector2(800, 0);
        Vector2 ReducePos = new Vector2(150, 0);

        // Opening turns the arrow 180 degrees about z so it points the other way; closing turns it
        // back to zero.
        Open.Add(new UIAnim_Rotation(0.2f, QuickInfos_ArrowIcon.GetComponent<RectTransform>(), new Vector3(0, 0, 180), InterpolationType.Lerp, 0f));
        Close.Add(new UIAnim_Rotation(0.2f, QuickInfos_ArrowIcon.GetComponent<RectTransform>(), Vector3.zero, InterpolationType.Lerp, 0f));

        Open.Add(new UIAnim_ChangeSize(0.2f, GetComponent<RectTransform>(), ExtendPos, InterpolationType.Lerp, 0f, true, true));
        Close.Add(new UIAnim_ChangeSize(0.2f, GetComponent<RectTransform>(), ReducePos, InterpolationType.Lerp, 0f, true, true));
    }

    void Start()
    {
        transform.Find("Iceberg").GetComponent<Button>().onClick.AddListener(() => { OpenCloseWeatherPanel(); });

        // The panel starts collapsed, so the first UpdateInfo pass fills only the quick-info
        // strip.
        Body.SetActive(false);

        updateRoutine = StartCoroutine(UpdateInfo());
    }

    /// <summary>
    /// Without weather data it polls every 2 seconds; once data exists it refreshes every 60
    /// seconds. Each pass ends by starting a new coroutine rather than looping, and stores that
    /// coroutine in updateRoutine.
    /// </summary>
    IEnumerator UpdateInfo()
    {
        if (WeatherInfos.CurrentWeather != null)
        {
            // The quick-info strip is refreshed on every pass, whether the body is open or not.
            QuickInfo_Main.sprite = WeatherInfos.GetIcon(null);
            QuickInfo_Temp.text = WeatherInfos.GetTemp(null);
            QuickInfo_Wind.text = WeatherInfos.GetWind(null);
            QuickInfo_WindRot.localRotation = WeatherInfos.GetWindRot(null);

            // Any RotationLoader on the icon is removed and its rotation reset to identity, so the
            // icon shows upright once data arrives; the same is repeated below for each forecast
            // icon.
            if (QuickInfo_Main.GetComponent<RotationLoader>() != null)
            {
                Destroy(QuickInfo_Main.GetComponent<RotationLoader>());
                QuickInfo_Main.GetComponent<RectTransform>().rotation = Quaternion.identity;
            }
            
            if (Body.activeSelf)
            {
                Title.text = WeatherInfos.CurrentWeather.cityName;
                // The format gives the day name, the two-digit day of the month and the 24-hour
                // time in the current culture; for example, a Monday the 5th at 14:30 reads
                // "Monday 05 : 14:30" under an English culture.
                TitleDate.text = System.DateTime.Now.ToString("dddd dd : HH:mm");
                Description.text = WeatherInfos.CurrentWeather.GetClosestWeather(System.DateTime.Now).ToString();

                // The graph uses the first five forecast entries; with fewer than five entries the
                // indexer throws and this pass stops.
                List<WeatherInfos.Weather> weathers = new List<WeatherInfos.Weather>();
                for (int i = 0; i < 5; i++)
                {
                    weathers.Add(WeatherInfos.CurrentWeather.weathers[i]);
                }

                // Draws the graph into the profile object from those five entries;
                // CreateWeatherGraph interprets the numeric layout arguments.
                WeatherInfos.Instance.CreateWeatherGraph(Body.transform.Find("Profil/ProfilMeteo").gameObject, Color.white, null, Color.white, weathers, 14, 0.12f, 0.11f, 2, 5, 10f);

                //Tomorrow
                System.DateTime WeatherDate = System.DateTime.Now.AddDays(1);
                // Each forecast slot takes the entry closest to now plus N days, with N from 1 to
                // 4, and labels it with that date's day name.
                WeatherInfos.Weather CurrentWeather = WeatherInfos.CurrentWeather.GetClosestWeather(WeatherDate);

                Previsions_D1_day.text = WeatherDate.ToString("dddd");
                Previsions_D1_icon.sprite = WeatherInfos.GetIcon(CurrentWeather);

                if (Previsions_D1_icon.GetComponent<RotationLoader>() != null)
                {
                    Destroy(Previsions_D1_icon.GetComponent<RotationLoader>());
                    Previsions_D1_icon.GetComponent<RectTransform>().rotation = Quaternion.identity;
                }
                Previsions_D1_temp.text = WeatherInfos.GetTemp(CurrentWeather);

                //Day after tomorrow
                WeatherDate = System.DateTime.Now.AddDays(2);
                CurrentWeather = WeatherInfos.CurrentWeather.GetClosestWeather(WeatherDate);

                Previsions_D2_day.text = WeatherDate.ToString("dddd");
                Previsions_D2_icon.sprite = WeatherInfos.GetIcon(CurrentWeather);

                if (Previsions_D2_icon.GetComponent<RotationLoader>() != null)
                {
                    Destroy(Previsions_D2_icon.GetComponent<RotationLoader>());
                    Previsions_D2_icon.GetComponent<RectTransform>().rotation = Quaternion.identity;
                }
                Previsions_D2_temp.text = WeatherInfos.GetTemp(CurrentWeather);

                //D+3
                WeatherDate = System.DateTime.Now.AddDays(3);
                CurrentWeather = WeatherInfos.CurrentWeather.GetClosestWeather(WeatherDate);

                Previsions_D3_day.text = WeatherDate.ToString("dddd");
                Previsions_D3_icon.sprite = WeatherInfos.GetIcon(CurrentWeather);

                if (Previsions_D3_icon.GetComponent<RotationLoader>() != null)
                {
                    Destroy(Previsions_D3_icon.GetComponent<RotationLoader>());
                    Previsions_D3_icon.GetComponent<RectTransform>().rotation = Quaternion.identity;
                }
                Previsions_D3_temp.text = WeatherInfos.GetTemp(CurrentWeather);

                //D+4
                WeatherDate = System.DateTime.Now.AddDays(4);
                CurrentWeather = WeatherInfos.CurrentWeather.GetClosestWeather(WeatherDate);

                Previsions_D4_day.text = WeatherDate.ToString("dddd");
                Previsions_D4_icon.sprite = WeatherInfos.GetIcon(CurrentWeather);

                if (Previsions_D4_icon.GetComponent<RotationLoader>() != null)
                {
                    Destroy(Previsions_D4_icon.GetComponent<RotationLoader>());
                    Previsions_D4_icon.GetComponent<RectTransform>().rotation = Quaternion.identity;
                }
                Previsions_D4_temp.text = WeatherInfos.GetTemp(CurrentWeather);
            }

            // The next pass is scheduled only after this whole pass has run, so an exception above
            // ends the refresh loop.
            yield return new WaitForSeconds(60);
            updateRoutine = StartCoroutine(UpdateInfo());
        }
        else
        {
            yield return new WaitForSeconds(2);
            updateRoutine = StartCoroutine(UpdateInfo());
        }
    }

    // Le panneau lit WeatherInfos de lui-même (UpdateInfo)
    public void Init(WeatherModule pModule) { }

    /// <summary>
    /// Opening starts OnOpen first, and OnOpen activates Body before its first yield. The
    /// UpdateInfo pass started right after therefore sees the body active and fills it now instead
    /// of at the next 60 second tick.
    /// </summary>
    public void OpenCloseWeatherPanel()
    {
        if (!isAnimating)
        {
            isAnimating = true;
            // Closing leaves the refresh loop running; later passes skip the body once it is
            // inactive.
            if (Body.activeSelf)
                StartCoroutine(OnClose());
            else
            {
                StartCoroutine(OnOpen());
                // Stopping the pending pass keeps a single refresh chain alive.
                if (updateRoutine != null)
                    StopCoroutine(updateRoutine);
                updateRoutine = StartCoroutine(UpdateInfo());
            }
        }
    }

    IEnumerator OnOpen()
    {
        // Body is activated before the animations start, so its content is visible while the panel
        // grows.
        Body.SetActive(true);

        for (int i = 0; i < Open.Count; i++)
        {
            StartCoroutine(Open[i].DoAnimation());
        }

        // This wait matches the 0.2 second animation duration before clicks are accepted again.
        yield return new WaitForSeconds(0.2f);

        isAnimating = false;
    }

    IEnumerator OnClose()
    {
        for (int i = 0; i < Close.Count; i++)
        {
            StartCoroutine(Close[i].DoAnimation());
        }

        // Body is hidden through Utils.HideShowGameobject with the same 0.2 second duration as the
        // animations, not deactivated at once.
        StartCoroutine(Utils.HideShowGameobject(Body, false, 0.2f));

        yield return new WaitForSeconds(0.2f);

        isAnimating = false;
    }
}
