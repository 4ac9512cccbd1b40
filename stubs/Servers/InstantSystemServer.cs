// Stand-in for the Instant System transport API (/v3/networks/<n>/..., ?key= required), computed from the files of InstantSystem/
// (stop areas, lines, directions with their stops and trips, addresses): places whose label contains the search text (case and accents
// ignored), a stop area's timesheets for each direction of a line, and journeys (WALK and BIKE by distance, BUS/TRAM by the trips,
// with walks to and from the stops; earliest arrival for departureDateTime, latest departure for arrivalDateTime).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

public class InstantSystemServer : LocalServer
{
    // Vitesses (m/s) et marche maximale vers ou depuis un arrêt (m)
    const double cWalkSpeed = 1.25, cBikeSpeed = 4.2, cMaxWalkToStop = 1500;

    sealed class Place { public string Id, Label, Type; public double Lat, Lon; }
    sealed class Line { public string Id, Number, Name, Mode, Color, TextColor; }
    sealed class Direction { public string Id, Display; public Line Line; public List<(Place Stop, int Minutes)> Stops; public List<int> Departures; }
    sealed class Leg { public string Mode; public Place From, To; public DateTime Start, End; public double Distance; public List<Place> Points; public Direction Direction; }

    readonly Dictionary<string, Place> mStopAreas = new Dictionary<string, Place>();
    readonly List<Place> mAddresses = new List<Place>();
    readonly Dictionary<string, Line> mLines = new Dictionary<string, Line>();
    readonly List<Direction> mDirections = new List<Direction>();

    public InstantSystemServer(int pPort) : base(pPort)
    {
        foreach (string[] f in Rows("stopAreas.csv"))
            mStopAreas[f[0]] = new Place { Id = f[0], Label = f[1], Type = "STOPAREA", Lat = Number(f[2]), Lon = Number(f[3]) };
        foreach (string[] f in Rows("addresses.csv"))
            mAddresses.Add(new Place { Id = "ADDRESS|" + f[1] + "," + f[2], Label = f[0], Type = "ADDRESS", Lat = Number(f[1]), Lon = Number(f[2]) });
        foreach (string[] f in Rows("lines.csv"))
            mLines[f[0]] = new Line { Id = f[0], Number = f[1], Name = f[2], Mode = f[3], Color = f[4], TextColor = f[5] };
        foreach (string[] f in Rows("directions.csv"))
        {
            // Departures run from the first to the last time of the span in fixed steps and serve
            // every date alike, since this stub has no service calendar, unlike a real network
            // whose trips vary by day.
            string[] lSpan = f[4].Split('/'), lBounds = lSpan[0].Split('-');
            var lDepartures = new List<int>();
            for (int m = Minutes(lBounds[0]); m <= Minutes(lBounds[1]); m += int.Parse(lSpan[1]))
                lDepartures.Add(m);
            mDirections.Add(new Direction
            {
                Id = f[0], Line = mLines[f[1]], Display = f[2], Departures = lDepartures,
                Stops = f[3].Split(',').Select(s => (mStopAreas[s.Split(':')[0]], int.Parse(s.Split(':')[1]))).ToList()
            });
        }
        Start();
    }

    protected override void Serve(HttpListenerContext pContext)
    {
        string lBody = new StreamReader(pContext.Request.InputStream).ReadToEnd();
        Console.WriteLine("InstantSystemServer: " + pContext.Request.HttpMethod + " " + pContext.Request.Url.PathAndQuery + (lBody.Length > 0 ? " " + lBody : ""));
        string[] lPath = pContext.Request.Url.AbsolutePath.Trim('/').Split('/');
        // Only the path shape and a non-empty key are checked here: the network name in the path
        // is never read and any key value passes, so every network and key get the same answers,
        // whereas the real API ties its data to the network and validates the key.
        if (lPath.Length < 4 || lPath[0] != "v3" || lPath[1] != "networks")
            Reply(pContext, 404, new { error = "unknown request" });
        else if (string.IsNullOrEmpty(pContext.Request.QueryString["key"]))
            Reply(pContext, 401, new { error = "missing key" });
        else if (lPath.Length == 4 && lPath[3] == "places")
            Reply(pContext, 200, Places(pContext.Request.QueryString["search"] ?? ""));
        else if (lPath.Length == 8 && lPath[3] == "lines" && lPath[5] == "stopAreas" && lPath[7] == "timesheets" && mLines.ContainsKey(lPath[4]) && mStopAreas.ContainsKey(lPath[6]))
            Reply(pContext, 200, Timesheets(lPath[4], lPath[6]));
        else if (lPath.Length == 4 && lPath[3] == "journeys" && pContext.Request.HttpMethod == "POST")
            Journeys(pContext, JsonDocument.Parse(lBody).RootElement);
        else
            Reply(pContext, 404, new { error = "unknown request" });
    }

    object Places(string pSearch)
    {
        string lText = Fold(pSearch);
        var lPlaces = new List<object>();
        foreach (Place p in mStopAreas.Values.Concat(mAddresses).Where(p => lText.Length > 0 && Fold(p.Label).Contains(lText)))
        {
            if (p.Type == "STOPAREA")
                lPlaces.Add(new { type = p.Type, label = p.Label, id = p.Id, stopArea = new { lat = p.Lat, lon = p.Lon, modes = mDirections.Where(d => d.Stops.Any(s => s.Stop == p)).Select(d => d.Line.Mode).Distinct() } });
            else
                lPlaces.Add(new { type = p.Type, label = p.Label, id = p.Id, address = new { lat = p.Lat, lon = p.Lon } });
        }
        return new { places = lPlaces };
    }

    // Les départs de l'arrêt, heure par heure, pour chaque direction de la ligne qui le dessert
    object Timesheets(string pLine, string pStopArea)
    {
        var lDirections = new List<object>();
        foreach (Direction d in mDirections.Where(d => d.Line.Id == pLine))
        {
            int lIndex = d.Stops.FindIndex(s => s.Stop.Id == pStopArea);
            if (lIndex < 0)
                continue;
            var lHours = d.Departures.Select(m => m + d.Stops[lIndex].Minutes).GroupBy(m => m / 60)
                .Select(g => new { hour = g.Key % 24, minutes = g.Select(m => new { departure = m % 60 }) });
            lDirections.Add(new { direction = new { direction = d.Id, display = d.Display }, hours = lHours });
        }
        return new { directions = lDirections };
    }

    void Journeys(HttpListenerContext pContext, JsonElement pRequest)
    {
        Place lFrom = Address(pRequest.GetProperty("from").GetProperty("id").GetString(), "Départ");
        Place lTo = Address(pRequest.GetProperty("to").GetProperty("id").GetString(), "Arrivée");
        bool lArrival = pRequest.TryGetProperty("arrivalDateTime", out JsonElement lTime);
        if (lFrom == null || lTo == null || !lArrival && !pRequest.TryGetProperty("departureDateTime", out lTime))
        {
            Reply(pContext, 400, new { error = "from, to (ADDRESS|lat,lon) and departureDateTime or arrivalDateTime are required" });
            return;
        }
        DateTime lWhen = DateTimeOffset.Parse(lTime.GetString(), CultureInfo.InvariantCulture).LocalDateTime;
        var lModes = new HashSet<string>(pRequest.TryGetProperty("modes", out JsonElement lAsked) ? lAsked.EnumerateArray().Select(m => m.GetString()) : new[] { "WALK", "BIKE", "BUS", "TRAM" });

        var lJourneys = new List<object>();
        // At most one transit journey comes back, riding a single direction between two of its
        // stops with no change of line, whereas a real journey planner also proposes connections
        // and several alternatives.
        List<Leg> lTransit = Transit(lFrom, lTo, lWhen, lArrival, lModes);
        if (lTransit != null)
            lJourneys.Add(Journey(lTransit, null));
        foreach (string lMode in new[] { "BIKE", "WALK" }.Where(lModes.Contains))
        {
            double lDistance = Distance(lFrom, lTo);
            TimeSpan lDuration = Seconds(lDistance / (lMode == "BIKE" ? cBikeSpeed : cWalkSpeed));
            DateTime lStart = lArrival ? lWhen - lDuration : lWhen;
            lJourneys.Add(Journey(new List<Leg> { new Leg { Mode = lMode, From = lFrom, To = lTo, Start = lStart, End = lStart + lDuration, Distance = lDistance, Points = new List<Place> { lFrom, lTo } } }, lMode == "BIKE" ? "BIKE_RECOMMENDED" : null));
        }
        Reply(pContext, 200, new { from = new { lat = lFrom.Lat, lon = lFrom.Lon, name = lFrom.Label }, to = new { lat = lTo.Lat, lon = lTo.Lon, name = lTo.Label }, journeys = lJourneys });
    }

    // Le meilleur trajet en transport (arrivée au plus tôt, ou départ au plus tard) d'un arrêt à un autre d'une direction, marche comprise,
    // s'il fait moins marcher que le trajet direct
    List<Leg> Transit(Place pFrom, Place pTo, DateTime pWhen, bool pArrival, HashSet<string> pModes)
    {
        List<Leg> lBest = null;
        foreach (Direction d in mDirections.Where(d => pModes.Contains(d.Line.Mode)))
            for (int i = 0; i < d.Stops.Count; i++)
                for (int j = i + 1; j < d.Stops.Count; j++)
                {
                    double lWalkIn = Distance(pFrom, d.Stops[i].Stop), lWalkOut = Distance(d.Stops[j].Stop, pTo);
                    if (lWalkIn > cMaxWalkToStop || lWalkOut > cMaxWalkToStop || lWalkIn + lWalkOut >= Distance(pFrom, pTo))
                        continue;
                    TimeSpan lIn = Seconds(lWalkIn / cWalkSpeed), lOut = Seconds(lWalkOut / cWalkSpeed);
                    TimeSpan lToI = TimeSpan.FromMinutes(d.Stops[i].Minutes), lToJ = TimeSpan.FromMinutes(d.Stops[j].Minutes);
                    var lTrips = new[] { -1, 0, 1 }.SelectMany(k => d.Departures.Select(m => pWhen.Date.AddDays(k).AddMinutes(m))).OrderBy(t => t);
                    DateTime lTrip = pArrival ? lTrips.LastOrDefault(t => t + lToJ + lOut <= pWhen) : lTrips.FirstOrDefault(t => t + lToI - lIn >= pWhen);
                    if (lTrip == default(DateTime))
                        continue;
                    var lLegs = new List<Leg>();
                    if (lWalkIn >= 1)
                        lLegs.Add(new Leg { Mode = "WALK", From = pFrom, To = d.Stops[i].Stop, Start = lTrip + lToI - lIn, End = lTrip + lToI, Distance = lWalkIn, Points = new List<Place> { pFrom, d.Stops[i].Stop } });
                    List<Place> lStops = d.Stops.Skip(i).Take(j - i + 1).Select(s => s.Stop).ToList();
                    lLegs.Add(new Leg { Mode = d.Line.Mode, From = lStops[0], To = lStops[lStops.Count - 1], Start = lTrip + lToI, End = lTrip + lToJ, Distance = lStops.Skip(1).Select((s, k) => Distance(lStops[k], s)).Sum(), Points = lStops, Direction = d });
                    if (lWalkOut >= 1)
                        lLegs.Add(new Leg { Mode = "WALK", From = d.Stops[j].Stop, To = pTo, Start = lTrip + lToJ, End = lTrip + lToJ + lOut, Distance = lWalkOut, Points = new List<Place> { d.Stops[j].Stop, pTo } });
                    if (lBest == null || Better(lLegs, lBest, pArrival))
                        lBest = lLegs;
                }
        return lBest;
    }

    // Arrivée au plus tôt, puis départ au plus tard (l'inverse pour une heure d'arrivée)
    static bool Better(List<Leg> a, List<Leg> b, bool pArrival)
    {
        int lEarlierEnd = b[b.Count - 1].End.CompareTo(a[a.Count - 1].End), lLaterStart = a[0].Start.CompareTo(b[0].Start);
        return pArrival ? lLaterStart > 0 || lLaterStart == 0 && lEarlierEnd > 0 : lEarlierEnd > 0 || lEarlierEnd == 0 && lLaterStart > 0;
    }

    // Mode principal en tête (la marche en dernier)
    static Dictionary<string, object> Journey(List<Leg> pLegs, string pCriterion)
    {
        DateTime lStart = pLegs[0].Start, lEnd = pLegs[pLegs.Count - 1].End;
        var lJourney = new Dictionary<string, object>
        {
            ["modes"] = pLegs.Select(l => l.Mode).Distinct().OrderBy(m => m == "WALK" ? 1 : 0),
            ["realstartdatetime"] = Format(lStart),
            ["arrivaldatetime"] = Format(lEnd),
            ["totaltime"] = (int)(lEnd - lStart).TotalSeconds,
            ["totaltimewalker"] = (int)pLegs.Where(l => l.Mode == "WALK").Sum(l => (l.End - l.Start).TotalSeconds),
            ["paths"] = pLegs.Select(Path)
        };
        if (pCriterion != null)
            lJourney["criterion"] = pCriterion;
        return lJourney;
    }

    static Dictionary<string, object> Path(Leg pLeg)
    {
        int lDistance = (int)Math.Round(pLeg.Distance);
        var lPath = new Dictionary<string, object>
        {
            ["mode"] = pLeg.Mode,
            ["startdatetime"] = Format(pLeg.Start),
            ["arrivaldatetime"] = Format(pLeg.End),
            ["duration"] = (int)(pLeg.End - pLeg.Start).TotalSeconds,
            ["distance"] = lDistance,
            ["shape"] = Polyline(pLeg.Points),
            ["start"] = new { name = pLeg.From.Label, type = pLeg.From.Type == "STOPAREA" ? "STOPPOINT" : "ADDRESS" },
            ["end"] = new { name = pLeg.To.Label, type = pLeg.To.Type == "STOPAREA" ? "STOPPOINT" : "ADDRESS" }
        };
        Direction d = pLeg.Direction;
        if (d != null)
            lPath["vehiclejourney"] = new { linesname = d.Line.Number, linelname = d.Line.Name, color = d.Line.Color, textColor = d.Line.TextColor, destinationdisplay = d.Display };
        else
            lPath["indications"] = new[] { new { instruction = (pLeg.Mode == "BIKE" ? "Rouler" : "Marcher") + " jusqu'à " + pLeg.To.Label, distance = lDistance } };
        // Sans données de voirie : un seul tronçon, aucun aménagement cyclable connu
        if (pLeg.Mode == "BIKE")
            lPath["extendedShape"] = new { sectionInfos = new[] { new { color = "9E9E9E", distance = lDistance } }, distances = new { recommendedRoads = 0 } };
        return lPath;
    }

    // "ADDRESS|lat,lon", nommé d'après le lieu connu le plus proche à moins de 150 m
    Place Address(string pId, string pDefaultName)
    {
        string[] lParts = (pId ?? "").Split('|');
        string[] lCoords = lParts.Length == 2 && lParts[0] == "ADDRESS" ? lParts[1].Split(',') : new string[0];
        if (lCoords.Length != 2 || !double.TryParse(lCoords[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lLat) || !double.TryParse(lCoords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lLon))
            return null;
        var lPlace = new Place { Id = pId, Label = pDefaultName, Type = "ADDRESS", Lat = lLat, Lon = lLon };
        Place lNearest = mStopAreas.Values.Concat(mAddresses).OrderBy(p => Distance(p, lPlace)).FirstOrDefault();
        if (lNearest != null && Distance(lNearest, lPlace) < 150)
            lPlace.Label = lNearest.Label;
        return lPlace;
    }

    static double Distance(Place a, Place b)
    {
        double r = Math.PI / 180, lLat = (b.Lat - a.Lat) * r, lLon = (b.Lon - a.Lon) * r;
        double h = Math.Pow(Math.Sin(lLat / 2), 2) + Math.Cos(a.Lat * r) * Math.Cos(b.Lat * r) * Math.Pow(Math.Sin(lLon / 2), 2);
        return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
    }

    // Polyligne encodée (algorithme de Google, lat puis lon au 1e-5)
    static string Polyline(List<Place> pPoints)
    {
        var lText = new StringBuilder();
        long lLat = 0, lLon = 0;
        foreach (Place p in pPoints)
        {
            long lNextLat = (long)Math.Round(p.Lat * 1e5), lNextLon = (long)Math.Round(p.Lon * 1e5);
            foreach (long lDelta in new[] { lNextLat - lLat, lNextLon - lLon })
            {
                long v = lDelta < 0 ? ~(lDelta << 1) : lDelta << 1;
                for (; v >= 0x20; v >>= 5)
                    lText.Append((char)((0x20 | (v & 0x1f)) + 63));
                lText.Append((char)(v + 63));
            }
            lLat = lNextLat;
            lLon = lNextLon;
        }
        return lText.ToString();
    }

    // Minuscules sans accents
    static string Fold(string pText)
    {
        var lText = new StringBuilder();
        foreach (char c in pText.Normalize(NormalizationForm.FormD))
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                lText.Append(char.ToLowerInvariant(c));
        return lText.ToString();
    }

    static TimeSpan Seconds(double pSeconds) => TimeSpan.FromSeconds(Math.Round(pSeconds));

    static string Format(DateTime pTime) => pTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

    static int Minutes(string pTime) => int.Parse(pTime.Split(':')[0]) * 60 + int.Parse(pTime.Split(':')[1]);

    static IEnumerable<string[]> Rows(string pFile, [CallerFilePath] string pSource = "") =>
        File.ReadAllLines(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(pSource), "InstantSystem", pFile)).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(';'));
}
