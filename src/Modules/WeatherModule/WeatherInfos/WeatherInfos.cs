using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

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
    }

    public class CityWeather
    {
        public string cityName;
        public List<Weather> weathers;

        public Weather GetClosestWeather(DateTime pDate) => throw new NotImplementedException();
    }

    public void UpdateWeather(JSONNode pJson) => throw new NotImplementedException();

    public void CreateWeatherGraph(GameObject pHolder, Color pLineColor, Sprite pMarkup, Color pMarkupColor, List<Weather> pWeathers, int pLineSize, float pTop, float pHeight, int pMarkupsByWeather, int pWeatherCount, float pMarkupSize) => throw new NotImplementedException();

    public static Sprite GetIcon(Weather pWeather = null) => throw new NotImplementedException();

    public static float GetTempFloat(Weather pWeather = null) => throw new NotImplementedException();

    public static string GetTemp(Weather pWeather) => throw new NotImplementedException();

    public static string GetWind(Weather pWeather) => throw new NotImplementedException();

    public static Quaternion GetWindRot(Weather pWeather) => throw new NotImplementedException();

    public static (float, float) GetMinimumMaximumTemp(List<Weather> pWeathers) => throw new NotImplementedException();
}
