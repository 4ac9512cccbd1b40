// Stand-in for OpenRouteService (POST /v2/isochrones/{profile} and /v2/directions/{profile}/geojson, key in the Authorization
// header), computed from OrsServer.json: profile speeds and a small road graph. Isochrones are circles (32 points) of the asked
// ranges around locations[0] (metres, or speed x seconds); directions snap both points to the nearest nodes the profile may use
// and take the quickest path (Dijkstra), with haversine lengths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Json;

public class OrsServer : LocalServer
{
    const double cEarthRadius = 6371008.8;

    readonly Dictionary<string, double> mSpeeds = new Dictionary<string, double>(); // m/s
    readonly Dictionary<string, double[]> mNodes = new Dictionary<string, double[]>(); // [lon, lat]
    readonly List<(string From, string To, string[] Profiles)> mEdges = new List<(string, string, string[])>();

    // Requêtes servies (isochrones et itinéraires)
    public int Requests { get; private set; }

    public OrsServer(int pPort) : base(pPort)
    {
        using JsonDocument lData = JsonDocument.Parse(File.ReadAllText(DataFile()));
        foreach (JsonProperty lSpeed in lData.RootElement.GetProperty("speeds").EnumerateObject())
            mSpeeds[lSpeed.Name] = lSpeed.Value.GetDouble() / 3.6;
        foreach (JsonProperty lNode in lData.RootElement.GetProperty("nodes").EnumerateObject())
            mNodes[lNode.Name] = new[] { lNode.Value[0].GetDouble(), lNode.Value[1].GetDouble() };
        foreach (JsonElement lEdge in lData.RootElement.GetProperty("edges").EnumerateArray())
            mEdges.Add((lEdge[0].GetString(), lEdge[1].GetString(), lEdge[2].GetString().Split(',')));
        Start();
    }

    protected override void Serve(HttpListenerContext pContext)
    {
        string[] lPath = pContext.Request.Url.AbsolutePath.Trim('/').Split('/');
        Console.WriteLine("OrsServer: " + pContext.Request.HttpMethod + " " + pContext.Request.Url.AbsolutePath);
        // Only these two POST routes are served, so the GET form of directions and every other
        // OpenRouteService endpoint answers 404 here.
        if (pContext.Request.HttpMethod != "POST" || lPath.Length < 3 || lPath[0] != "v2" || !(lPath[1] == "isochrones" && lPath.Length == 3 || lPath[1] == "directions" && lPath.Length == 4 && lPath[3] == "geojson"))
        {
            Reply(pContext, 404, Error(404, "Not found"));
            return;
        }
        // Any non-empty Authorization value is accepted here, while OpenRouteService rejects a key
        // it does not know.
        if (string.IsNullOrEmpty(pContext.Request.Headers["Authorization"]))
        {
            Reply(pContext, 403, Error(403, "Access to this API has been disallowed"));
            return;
        }
        if (!mSpeeds.TryGetValue(lPath[2], out double lSpeed))
        {
            Reply(pContext, 400, Error(2003, "Parameter 'profile' has incorrect value of '" + lPath[2] + "'."));
            return;
        }
        Requests++;
        using JsonDocument lBody = JsonDocument.Parse(pContext.Request.InputStream);
        if (lPath[1] == "isochrones")
            Isochrones(pContext, lBody.RootElement, lSpeed);
        else
            Directions(pContext, lBody.RootElement, lPath[2], lSpeed);
    }

    // Un cercle fermé par plage, par valeur croissante
    void Isochrones(HttpListenerContext pContext, JsonElement pBody, double pSpeed)
    {
        // Only locations[0] is used and each ring is a plain circle, unlike OpenRouteService,
        // which gives a feature per location shaped by the road network.
        double[] lCenter = LonLat(pBody.GetProperty("locations")[0]);
        bool lDistance = pBody.TryGetProperty("range_type", out JsonElement lType) && lType.GetString() == "distance";
        var lFeatures = new List<object>();
        foreach (double lRange in pBody.GetProperty("range").EnumerateArray().Select(r => r.GetDouble()).OrderBy(r => r))
        {
            double lAngle = (lDistance ? lRange : pSpeed * lRange) / cEarthRadius;
            var lRing = new List<double[]>();
            for (int i = 0; i <= 32; i++)
            {
                double lBearing = 2 * Math.PI * (i % 32) / 32;
                lRing.Add(new[] { lCenter[0] + lAngle * Math.Sin(lBearing) / Math.Cos(lCenter[1] * Math.PI / 180) * 180 / Math.PI, lCenter[1] + lAngle * Math.Cos(lBearing) * 180 / Math.PI });
            }
            lFeatures.Add(new { type = "Feature", properties = new { group_index = 0, value = lRange, center = lCenter }, geometry = new { type = "Polygon", coordinates = new[] { lRing } } });
        }
        Reply(pContext, 200, new { type = "FeatureCollection", features = lFeatures });
    }

    // [départ, noeuds..., arrivée] : longueur et durée de chaque tronçon additionnées
    void Directions(HttpListenerContext pContext, JsonElement pBody, string pProfile, double pSpeed)
    {
        JsonElement lPoints = pBody.GetProperty("coordinates");
        // Only the first and last coordinates count here, so via points in between are skipped,
        // whereas OpenRouteService routes through each of them.
        double[] lFrom = LonLat(lPoints[0]), lTo = LonLat(lPoints[lPoints.GetArrayLength() - 1]);
        List<string> lNodes = ShortestPath(Nearest(lFrom, pProfile), Nearest(lTo, pProfile), pProfile);
        if (lNodes == null)
        {
            Reply(pContext, 404, Error(2009, "Route could not be found - Unable to find a route between points 1 and 2."));
            return;
        }
        var lPath = new List<double[]> { lFrom };
        lPath.AddRange(lNodes.Select(n => mNodes[n]));
        lPath.Add(lTo);
        double lLength = 0;
        for (int i = 1; i < lPath.Count; i++)
            lLength += Haversine(lPath[i - 1], lPath[i]);
        var lSummary = new { distance = Math.Round(lLength, 1), duration = Math.Round(lLength / pSpeed, 1) };
        // The feature carries only summary and way_points, without the segments, steps and bbox of
        // an OpenRouteService response.
        Reply(pContext, 200, new { type = "FeatureCollection", features = new[] { new { type = "Feature", properties = new { summary = lSummary, way_points = new[] { 0, lPath.Count - 1 } }, geometry = new { type = "LineString", coordinates = lPath } } } });
    }

    IEnumerable<(string From, string To)> Edges(string pProfile) =>
        mEdges.Where(e => e.Profiles.Contains(pProfile)).SelectMany(e => new[] { (e.From, e.To), (e.To, e.From) });

    string Nearest(double[] pPoint, string pProfile) => Edges(pProfile).Select(e => e.From).Distinct().OrderBy(n => Haversine(pPoint, mNodes[n])).First();

    // Dijkstra (à vitesse constante par profil, le plus rapide est le plus court) ; null sans chemin
    List<string> ShortestPath(string pStart, string pEnd, string pProfile)
    {
        ILookup<string, string> lNeighbours = Edges(pProfile).ToLookup(e => e.From, e => e.To);
        var lCost = new Dictionary<string, double> { [pStart] = 0 };
        var lPrevious = new Dictionary<string, string>();
        var lDone = new HashSet<string>();
        while (true)
        {
            string lNode = lCost.Keys.Where(n => !lDone.Contains(n)).OrderBy(n => lCost[n]).FirstOrDefault();
            if (lNode == null)
                return null;
            if (lNode == pEnd)
                break;
            lDone.Add(lNode);
            foreach (string lNext in lNeighbours[lNode])
            {
                double lNew = lCost[lNode] + Haversine(mNodes[lNode], mNodes[lNext]);
                if (!lCost.TryGetValue(lNext, out double lOld) || lNew < lOld)
                {
                    lCost[lNext] = lNew;
                    lPrevious[lNext] = lNode;
                }
            }
        }
        var lPath = new List<string> { pEnd };
        while (lPath[0] != pStart)
            lPath.Insert(0, lPrevious[lPath[0]]);
        return lPath;
    }

    static double Haversine(double[] pA, double[] pB)
    {
        double lLat = (pB[1] - pA[1]) * Math.PI / 180, lLon = (pB[0] - pA[0]) * Math.PI / 180;
        double h = Math.Pow(Math.Sin(lLat / 2), 2) + Math.Cos(pA[1] * Math.PI / 180) * Math.Cos(pB[1] * Math.PI / 180) * Math.Pow(Math.Sin(lLon / 2), 2);
        return 2 * cEarthRadius * Math.Asin(Math.Sqrt(h));
    }

    static double[] LonLat(JsonElement pPoint) => new[] { pPoint[0].GetDouble(), pPoint[1].GetDouble() };

    static object Error(int pCode, string pMessage) => new { error = new { code = pCode, message = pMessage } };

    static string DataFile([CallerFilePath] string pSource = "") => Path.ChangeExtension(pSource, ".json");
}
