// Stand-in for the OpenWeatherMap 5-day forecast service (GET /data/2.5/forecast?lat&lon&units&APPID&lang): for the place of
// WeatherServer.csv nearest to lat/lon, 40 forecasts 3 hours apart from now, computed from the place's mean temperature,
// day/night swing, wind and sky of each day, in the requested units, described in the requested language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Json;

public class WeatherServer : LocalServer
{
    // Description d'un ciel (code d'icône sans d/n) : en français, puis en anglais (toute autre langue)
    static readonly Dictionary<string, string[]> cSkies = new Dictionary<string, string[]>
    {
        ["01"] = new[] { "ciel dégagé", "clear sky" },
        ["02"] = new[] { "peu nuageux", "few clouds" },
        ["03"] = new[] { "nuages épars", "scattered clouds" },
        ["04"] = new[] { "couvert", "overcast clouds" },
        ["09"] = new[] { "averses", "shower rain" },
        ["10"] = new[] { "pluie", "rain" },
        ["11"] = new[] { "orage", "thunderstorm" },
        ["13"] = new[] { "neige", "snow" },
        ["50"] = new[] { "brume", "mist" },
    };

    sealed class Place
    {
        public string Name, Skies;
        public double Lat, Lon, Mean, Swing, Wind, WindDeg;
    }

    readonly List<Place> mPlaces = new List<Place>();

    public WeatherServer(int pPort) : base(pPort)
    {
        foreach (string lLine in File.ReadAllLines(DataFile()))
        {
            if (lLine.Length == 0 || lLine[0] == '#')
                continue;
            string[] f = lLine.Split(';');
            mPlaces.Add(new Place { Name = f[0], Lat = Number(f[1]), Lon = Number(f[2]), Mean = Number(f[3]), Swing = Number(f[4]), Wind = Number(f[5]), WindDeg = Number(f[6]), Skies = f[7] });
        }
        Start();
    }

    protected override void Serve(HttpListenerContext pContext)
    {
        var lQuery = pContext.Request.QueryString;
        Console.WriteLine("WeatherServer: GET " + pContext.Request.Url.PathAndQuery);
        if (pContext.Request.Url.AbsolutePath != "/data/2.5/forecast")
            Reply(pContext, 404, new { cod = "404", message = "unknown request" });
        else if (!double.TryParse(lQuery["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lLat)
            || !double.TryParse(lQuery["lon"], NumberStyles.Float, CultureInfo.InvariantCulture, out double lLon))
            Reply(pContext, 400, new { cod = "400", message = "lat and lon must be numbers" });
        else if (string.IsNullOrEmpty(lQuery["APPID"]))
            Reply(pContext, 401, new { cod = 401, message = "missing API key" });
        else
            Reply(pContext, 200, Forecast(mPlaces.OrderBy(p => Math.Pow(p.Lat - lLat, 2) + Math.Pow((p.Lon - lLon) * Math.Cos(lLat * Math.PI / 180), 2)).First(), lQuery["units"], lQuery["lang"]));
    }

    // Heure solaire du lieu : au plus froid vers 3 h, au plus chaud vers 15 h, ±3° d'un jour à l'autre sur 5 jours, vent plus fort l'après-midi, nuit de 18 h à 6 h ; un ciel par jour, en boucle
    static object Forecast(Place pPlace, string pUnits, string pLang)
    {
        bool lMetric = string.Equals(pUnits, "metric", StringComparison.OrdinalIgnoreCase), lImperial = string.Equals(pUnits, "imperial", StringComparison.OrdinalIgnoreCase);
        string[] lSkies = pPlace.Skies.Split(',');
        long lFirst = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 10800 * 10800;
        var lList = new List<object>();
        for (int i = 0; i < 40; i++)
        {
            long lDt = lFirst + i * 10800L;
            double lSolarHours = lDt / 3600.0 + pPlace.Lon / 15;
            double lHour = lSolarHours % 24;
            string lSky = lSkies[(int)(lSolarHours / 24) % lSkies.Length];
            double lCelsius = pPlace.Mean + 3 * Math.Sin(2 * Math.PI * lSolarHours / 24 / 5) - pPlace.Swing / 2 * Math.Cos(2 * Math.PI * (lHour - 3) / 24);
            double lWind = pPlace.Wind * (1 + 0.5 * Math.Sin(2 * Math.PI * (lHour - 9) / 24));
            lList.Add(new
            {
                dt = lDt,
                main = new { temp = Math.Round(lMetric ? lCelsius : lImperial ? lCelsius * 9 / 5 + 32 : lCelsius + 273.15, 2) },
                wind = new { speed = Math.Round(lImperial ? lWind * 2.23694 : lWind, 2), deg = Math.Round((pPlace.WindDeg + 30 * Math.Sin(2 * Math.PI * lHour / 24) + 360) % 360) },
                weather = new[] { new { icon = lSky + (lHour >= 6 && lHour < 18 ? "d" : "n"), description = cSkies[lSky][pLang == "fr" ? 0 : 1] } }
            });
        }
        return new { city = new { name = pPlace.Name }, list = lList };
    }

    static string DataFile([CallerFilePath] string pSource = "") => Path.ChangeExtension(pSource, ".csv");
}
