/*
 * Fetches forecasts from the OpenWeatherMap forecast endpoint and hands the parsed JSON to the
 * shared WeatherInfos instance. Setup creates the template-specific weather menu and starts a
 * refresh loop. The loop restarts itself every 30 minutes after success, waits longer after some
 * failures, and raises WeatherUpdated once data is available. DownloadWeather offers a one-off
 * fetch for given coordinates and language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;

public class WeatherModule : MonoBehaviour, IModule
{
    public RectTransform Menu;

    private const string APPID = "YOUR_OPENWEATHERMAP_APPID";

    /// <summary>
    /// With no coordinates it uses the configured weather position; if that is (0,0) it is treated
    /// as unset and the configured Lambert-93 coordinate is converted to WGS84. The base URL is
    /// argument {5}, so lat 45.2, lon 5.7 and no language give
    /// "&lt;base&gt;/data/2.5/forecast?lat=45.2&amp;lon=5.7&amp;units=Metric&amp;APPID=&lt;key&gt;&amp;lang=fr".
    /// </summary>
    private string GetURL(GPSCoords? gps, string lang = null)
    {
        lang = lang == null ? "fr" : lang;

        if (gps == null)
        {
            gps = ConfigurationManager.GetWGSWeather();
            if(gps.Value.longitude == 0 && gps.Value.latitude == 0)
            {
                gps = ConfigurationManager.TabCoord;
                gps = Conversion.Lambert93ToWGS84(gps.Value);
            }
        }

        return string.Format("{5}/data/2.5/forecast?lat={0}&lon={1}&units={2}&APPID={3}&lang={4}",
                new object[] { gps?.latitude, gps?.longitude, "Metric", APPID, lang, ConfigurationManager.GetWeatherUrl() });
    }

    public event EventHandler<EventArgs> WeatherUpdated;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        WeatherInfos.currentStyle = pStyle;
        GameObject uimenu;
        // The menu prefab is chosen by the template name plus "_Weather" and must implement
        // IWeatherMenu.
        IWeatherMenu menu = (IWeatherMenu)Utils.CreateObjectWithInterface(ConfigurationManager.GetTemplate() + "_Weather", typeof(IWeatherMenu), out uimenu);
        uimenu.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        menu.Init(this);
        Menu = (RectTransform)uimenu.transform;
        StartCoroutine(UpdateWeatherCoroutine());
        yield break;
    }

    public void Activate() { }

    public void Deactivate() { }

    public void UpdateLanguage() { }

    public bool SetMode(int i)
    {
        return true;
    }

    public void UpdateModule() { }

    public void DownloadWeather(GPSCoords coords, string lang)
    {
        StartCoroutine(GetWeatherOnce(coords, lang));
    }

    /// <summary>
    /// A single request for the given coordinates, with no retry and no WeatherUpdated event.
    /// </summary>
    IEnumerator GetWeatherOnce(GPSCoords coords, string lang)
    {
        UnityWebRequest lWWW = UnityWebRequest.Get(GetURL(coords, lang));
        yield return lWWW.SendWebRequest();
        if (lWWW.error == null)
        {
            JSONNode tJson = JSON.Parse(lWWW.downloadHandler.text);
            if (tJson != null)
            {
                WeatherInfos.Instance.UpdateWeather(tJson);
            }
        }
    }

    IEnumerator UpdateWeatherCoroutine()
    {
        UnityWebRequest lWWW = UnityWebRequest.Get(GetURL(null, LanguageManager.CurrentLanguage));
        yield return lWWW.SendWebRequest();
        if (lWWW.error == null)
        {
            JSONNode tJson = JSON.Parse(lWWW.downloadHandler.text);
            if (tJson != null)
            {
                WeatherInfos.Instance.UpdateWeather(tJson);
            }
            // Waits frame by frame until WeatherInfos reports current weather before notifying
            // listeners.
            while (WeatherInfos.CurrentWeather == null)
                yield return null;
            WeatherUpdated?.Invoke(this, null);
        }
        else
        {
            // Errors 401 and 404 end the loop with no retry, 429 retries after 5 minutes, and any
            // other error retries after 10 minutes. The logged URLs have the key replaced by
            // asterisks.
            if (lWWW.responseCode == 401)
            {
                Debug.LogError("API key isn't valid or trying to access to paid services.");
            }
            else if (lWWW.responseCode == 404)
            {
                Debug.LogError("Wrong API request");
                Debug.Log(GetURL(null).Replace(APPID, "***"));
            }
            else if (lWWW.responseCode == 429)
            {
                yield return new WaitForSeconds(300);
                StartCoroutine(UpdateWeatherCoroutine());
            }
            else
            {
                Debug.LogError("Fail to get weather : " + lWWW.error);
                Debug.Log(GetURL(null).Replace(APPID, "***"));
                yield return new WaitForSeconds(600);
                StartCoroutine(UpdateWeatherCoroutine());
            }
            yield break;
        }
        // 1800 seconds, or 30 minutes, between successful refreshes; each refresh runs as a fresh
        // coroutine.
        yield return new WaitForSeconds(1800);
        StartCoroutine(UpdateWeatherCoroutine());
    }
}
