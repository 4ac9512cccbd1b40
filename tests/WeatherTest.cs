// Météo : widget Departemental, panneau et popup Evlalin (prévisions du serveur local OpenWeatherMap), règles de WeatherInfos, erreur 404.
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Kiosk;

public class WeatherTest
{
    static string Text(Transform pRoot, string pPath) => pRoot.Find(pPath).GetComponent<Text>().text;

    [Fact]
    public void DepartementalWidgetShowsTheNearestPlaceAndWidens()
    {
        Kiosk.Boot("Departemental");
        Transform lWidget = GameObject.Find("DepartementalMenu(Clone)/Departemental_Weather(Clone)").transform;
        Assert.Equal("Chamonix-Mont-Blanc", Text(lWidget, "SimpleInfos/City"));
        Assert.Matches(@"^-?\d+°$", Text(lWidget, "SimpleInfos/Temp"));
        Assert.Matches(@"^-?\d+°$", Text(lWidget, "FullInfos/Forecast/Day3/TempMax"));
        // The widget starts collapsed at 320×120. Tapping it widens it to the size of FullInfos.
        Assert.Equal(new Vector2(320, 120), ((RectTransform)lWidget).sizeDelta);
        Tap(lWidget.Find("InvisibleButton"));
        Assert.Equal(((RectTransform)lWidget.Find("FullInfos")).sizeDelta, ((RectTransform)lWidget).sizeDelta);
        Kiosk.AssertReadable(lWidget);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EvlalinPanelAndPopupShowTheForecast()
    {
        Kiosk.Boot("Evlalin");
        Kiosk.TapAttractAway();
        Transform lPanel = GameObject.Find("EvlalinCanvas(Clone)/Evlalin_Weather(Clone)").transform;
        Transform lMain = lPanel.Find("Iceberg/QuickInfos/Main");
        // The test waits up to 100 frames for the loading RotationLoader to be removed. Then Main
        // must be back at rest.
        Assert.True(Engine.RunUntil(() => lMain.GetComponent<RotationLoader>() == null, 100));
        Assert.Equal(Quaternion.identity, lMain.rotation);
        Assert.Matches(@"^-?\d+°$", Text(lPanel, "Iceberg/QuickInfos/Temp"));
        Assert.Matches(@"^\d+ km/h$", Text(lPanel, "Iceberg/QuickInfos/Wind"));

        Tap(lPanel.Find("Iceberg"));
        Assert.Equal("Chamonix-Mont-Blanc", Text(lPanel, "Body/Header/Title"));
        // The weekday name uses the current culture. D+4 is four days after today.
        Assert.Equal(DateTime.Now.AddDays(4).ToString("dddd"), Text(lPanel, "Body/Previsions/D+4/Text"));
        Assert.Matches(@"^-?\d+°$", Text(lPanel, "Body/Previsions/D+4/Temp"));
        AssertReadable(lPanel);

        Tap(GameObject.Find("EvlalinCanvas(Clone)/WeatherZone").transform);
        Transform lPopup = GameObject.Find("EvlalinCanvas(Clone)/EvlalinWeatherPopup(Clone)").transform;
        Assert.Equal("Prochaines heures", Text(lPopup, "Background/TitleNextHours"));
        foreach (Transform lHour in lPopup.Find("Background/NextHoursWeather"))
            Assert.Matches(@"^\d+ km/h$", Text(lHour, "Temp"));
        Assert.Matches(@"^-?\d+°$", Text(lPopup, "Background/NextDaysWeather/Day4/Temp"));
        AssertReadable(lPopup);
        Tap(lPopup);
        Assert.Null(GameObject.Find("EvlalinCanvas(Clone)/EvlalinWeatherPopup(Clone)"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ForecastKeepsTheNearestEntryKmhDayIconsAndExtremes()
    {
        Player.UseTemplate("Evlalin");
        WeatherInfos.currentStyle = Style.GetStyle("WeatherModule");
        long lNow = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Each forecast entry holds a unix time, a temperature, a wind speed in m/s and an icon
        // code. The description is "sky " plus the icon.
        string Entry(long pDt, string pTemp, string pWind, string pIcon) =>
            "{\"dt\":" + pDt + ",\"main\":{\"temp\":" + pTemp + "},\"wind\":{\"speed\":" + pWind + ",\"deg\":90},\"weather\":[{\"icon\":\"" + pIcon + "\",\"description\":\"sky " + pIcon + "\"}]}";
        // The entries are 3 h in the past, 1 h ahead and 4 h ahead. The one closest to now is the
        // 1 h entry, "10n".
        WeatherInfos.Instance.UpdateWeather(JSON.Parse("{\"city\":{\"name\":\"X\"},\"list\":[" + Entry(lNow - 10800, "-2.6", "1", "01d") + ","
            + Entry(lNow + 3600, "7.4", "5", "10n") + "," + Entry(lNow + 14400, "12", "2", "13d") + "]}"));
        Assert.Equal("sky 10n", WeatherInfos.CurrentWeather.GetClosestWeather(DateTime.Now).ToString());
        Assert.Equal("7°", WeatherInfos.GetTemp(null));
        // The wind of 5 m/s becomes 5 × 3.6 = 18 km/h. The temperature 7.4 is shown as 7°.
        Assert.Equal("18 km/h", WeatherInfos.GetWind(null));
        // The night icon "10n" is shown with the day image weather_10d.
        Assert.Equal("weather_10d", WeatherInfos.GetIcon().name);
        // The minimum and maximum cover every entry, including the past one: −2.6 and 12.
        Assert.Equal((-2.6f, 12f), WeatherInfos.GetMinimumMaximumTemp(WeatherInfos.CurrentWeather.weathers));
    }

    // 404 : "Wrong API request" et fin de la boucle ; les autres erreurs écriraient "Fail to get weather" avant de réessayer.
    [Fact]
    public void WrongRequestIsLoggedAndNotRetried()
    {
        Kiosk.Boot("Departemental");
        string lConfig = Path.GetTempFileName();
        // Only the weather server's URL is changed, so its requests get a 404.
        File.WriteAllText(lConfig, File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config", "Departemental", "config.json")).Replace("127.0.0.1:8768", "127.0.0.1:8768/nowhere"));
        ConfigurationManager.ChangeConfiguration(lConfig);
        // The current weather is cleared first, so a successful answer would show up in the check
        // at the end.
        WeatherInfos.CurrentWeather = null;
        WeatherModule lModule = new GameObject("WeatherModule").AddComponent<WeatherModule>();
        lModule.StartCoroutine(lModule.Setup(Style.GetStyle("WeatherModule")));
        Engine.Run(60);
        File.Delete(lConfig);
        // Exactly one error after 60 frames shows that the module stopped instead of retrying.
        Assert.Equal(new[] { "Wrong API request" }, Engine.Errors);
        Assert.Null(WeatherInfos.CurrentWeather);
    }
}
