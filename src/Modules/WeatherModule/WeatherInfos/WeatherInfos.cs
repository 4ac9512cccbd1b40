using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class WeatherInfos
{
    public static WeatherInfos Instance { get; } = new WeatherInfos();
    public static Style currentStyle;
    public static CityWeather CurrentWeather;

    public class Weather
    {
        public DateTime Date;
        public float temp;
        public float wind_speed;
        public float wind_deg;
        public string icon;
        public string description;

        public override string ToString() => description;
    }

    public class CityWeather
    {
        public string cityName;
        public List<Weather> weathers;

        // La prévision dont l'heure est la plus proche de pDate
        public Weather GetClosestWeather(DateTime pDate) => weathers.OrderBy(w => Math.Abs((w.Date - pDate).Ticks)).FirstOrDefault();
    }

    // Réponse "forecast" d'OpenWeatherMap : la ville et une prévision toutes les 3 h (heure locale ; vent reçu en m/s, gardé en km/h)
    public void UpdateWeather(JSONNode pJson)
    {
        CityWeather lCity = new CityWeather { cityName = pJson["city"]["name"], weathers = new List<Weather>() };
        JSONNode lList = pJson["list"];
        for (int i = 0; i < lList.Count; i++)
        {
            JSONNode lEntry = lList[i];
            lCity.weathers.Add(new Weather
            {
                Date = DateTimeOffset.FromUnixTimeSeconds(lEntry["dt"].AsInt).LocalDateTime,
                temp = lEntry["main"]["temp"].AsFloat,
                wind_speed = lEntry["wind"]["speed"].AsFloat * 3.6f,
                wind_deg = lEntry["wind"]["deg"].AsFloat,
                icon = lEntry["weather"][0]["icon"],
                description = lEntry["weather"][0]["description"]
            });
        }
        CurrentWeather = lCity;
    }

    // Profil des températures des pWeatherCount premières prévisions, sur toute la largeur de pHolder, entre pTop et pTop + pHeight
    // (fractions de sa hauteur, depuis le haut) : une ligne de pLineSize px et pMarkupsByWeather puces de pMarkupSize px par intervalle, plus la dernière.
    public void CreateWeatherGraph(GameObject pHolder, Color pLineColor, Sprite pMarkup, Color pMarkupColor, List<Weather> pWeathers, int pLineSize, float pTop, float pHeight, int pMarkupsByWeather, int pWeatherCount, float pMarkupSize)
    {
        foreach (Transform lOld in pHolder.transform)
            GameObject.Destroy(lOld.gameObject);

        Rect lRect = ((RectTransform)pHolder.transform).rect;
        List<Weather> lWeathers = pWeathers.Take(pWeatherCount).ToList();
        (float lMin, float lMax) = GetMinimumMaximumTemp(lWeathers);
        Vector2[] lPoints = new Vector2[lWeathers.Count];
        for (int i = 0; i < lPoints.Length; i++)
        {
            float lLevel = lMax > lMin ? (lWeathers[i].temp - lMin) / (lMax - lMin) : 0.5f;
            lPoints[i] = new Vector2(lRect.width * i / Mathf.Max(1, lPoints.Length - 1), -lRect.height * (pTop + pHeight * (1 - lLevel)));
        }
        for (int i = 0; i + 1 < lPoints.Length; i++)
        {
            Vector2 lDelta = lPoints[i + 1] - lPoints[i];
            Image lLine = AddGraphImage(pHolder, "Line", null, pLineColor, lPoints[i] + lDelta / 2, new Vector2(lDelta.magnitude, pLineSize));
            lLine.rectTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(lDelta.y, lDelta.x) * Mathf.Rad2Deg);
            for (int j = 0; j < pMarkupsByWeather; j++)
                AddGraphImage(pHolder, "Markup", pMarkup, pMarkupColor, lPoints[i] + lDelta * j / pMarkupsByWeather, Vector2.one * pMarkupSize);
        }
        if (lPoints.Length > 0)
            AddGraphImage(pHolder, "Markup", pMarkup, pMarkupColor, lPoints[lPoints.Length - 1], Vector2.one * pMarkupSize);
    }

    static Image AddGraphImage(GameObject pHolder, string pName, Sprite pSprite, Color pColor, Vector2 pPosition, Vector2 pSize)
    {
        Image lImage = new GameObject(pName).AddComponent<Image>();
        lImage.sprite = pSprite;
        lImage.color = pColor;
        RectTransform lRT = lImage.rectTransform;
        lRT.SetParent(pHolder.transform, false);
        lRT.anchorMin = lRT.anchorMax = new Vector2(0, 1);
        lRT.sizeDelta = pSize;
        lRT.anchoredPosition = pPosition;
        return lImage;
    }

    // pWeather, ou la prévision la plus proche de maintenant
    static Weather OrNow(Weather pWeather) => pWeather ?? CurrentWeather.GetClosestWeather(DateTime.Now);

    // Icône "WeatherModule_<code>" du style du module ; la nuit (code en n) prend l'icône du jour
    public static Sprite GetIcon(Weather pWeather = null)
    {
        string lKey = "WeatherModule_" + OrNow(pWeather).icon.Replace('n', 'd');
        WeatherModuleStyle lIcon = InfosEnum.GetAll<WeatherModuleStyle>().FirstOrDefault(s => s.Value == lKey);
        return lIcon == null ? null : currentStyle.GetSprite(lIcon);
    }

    public static float GetTempFloat(Weather pWeather = null) => OrNow(pWeather).temp;

    public static string GetTemp(Weather pWeather) => Mathf.RoundToInt(GetTempFloat(pWeather)) + "°";

    public static string GetWind(Weather pWeather) => OrNow(pWeather).wind_speed.ToString("0 km/h");

    // La rose tourne dans le sens des aiguilles d'une montre avec la direction du vent (degrés depuis le nord)
    public static Quaternion GetWindRot(Weather pWeather) => Quaternion.Euler(0, 0, -OrNow(pWeather).wind_deg);

    public static (float, float) GetMinimumMaximumTemp(List<Weather> pWeathers) => pWeathers.Count == 0 ? (0f, 0f) : (pWeathers.Min(w => w.temp), pWeathers.Max(w => w.temp));
}
