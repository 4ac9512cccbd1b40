// Isochrones et itinéraires (OpenRouteService, serveur local OrsServer) : libellés « A moins de … » des lieux Departemental,
// trajet du kiosque à un lieu ou au départ d'une randonnée, caches, serveur arrêté, centre sans iso_coord.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ORS;
using UnityEngine;
using Xunit;

public class RoutesTest
{
    static OrsServer Ors => Kiosk.LocalServers.OfType<OrsServer>().Single();

    static string Cache(string pFolder) => Path.Combine(Application.streamingAssetsPath, "medias", pFolder);

    static void Forget(string pJourney)
    {
        if (File.Exists(Path.Combine(Cache("journeys"), pJourney)))
            File.Delete(Path.Combine(Cache("journeys"), pJourney));
    }

    static DataNode Node(string pId) => DataManager.GetInstance().GetNode(pId);

    static string Label(DataNode pNode, IsochroneRangeType pRange, TransportProfile pProfile, bool pTransport = false)
    {
        Assert.True(BaseApplication.GetModule(out IsochroneModule lModule));
        return lModule.GetStringOfSmallesZoneValue(pNode, pRange, pProfile, pTransport);
    }

    // Trajet de JourneyModule vers pNode, comme le demande un bouton de l'onglet « Comment s'y rendre »
    static JourneyModule.Journey Route(DataNode pNode, TransportProfile pProfile)
    {
        Assert.True(BaseApplication.GetModule(out JourneyModule lModule));
        JourneyModule.Journey? lJourney = null;
        lModule.StartCoroutine(lModule.GetTrackFromDefaultCenter(pNode, pProfile, j => lJourney = j));
        Assert.True(Engine.RunUntil(() => lJourney != null, 100));
        return lJourney.Value;
    }

    // Longueur (m) d'un tracé Lambert 93, repassé en WGS84
    static double Length(GPSCoords[] pPath)
    {
        double lLength = 0;
        for (int i = 1; i < pPath.Length; i++)
        {
            GPSCoords a = Conversion.Lambert93ToWGS84(pPath[i - 1]), b = Conversion.Lambert93ToWGS84(pPath[i]);
            double lLat = (b.latitude - a.latitude) * Math.PI / 180, lLon = (b.longitude - a.longitude) * Math.PI / 180;
            double h = Math.Pow(Math.Sin(lLat / 2), 2) + Math.Cos(a.latitude * Math.PI / 180) * Math.Cos(b.latitude * Math.PI / 180) * Math.Pow(Math.Sin(lLon / 2), 2);
            lLength += 2 * 6371008.8 * Math.Asin(Math.Sqrt(h));
        }
        return lLength;
    }

    [Fact]
    public void BootMakesSixIsochronesOnceAndLabelsThePlaces()
    {
        Kiosk.Boot("Departemental");
        Directory.Delete(Cache("Isochrones"), true);
        int lBefore = Ors.Requests;
        Kiosk.Boot("Departemental");
        Assert.Equal(6, Directory.GetFiles(Cache("Isochrones"), "999802_6543282_*.json").Length);
        Assert.Equal(lBefore + 6, Ors.Requests);
        // La Maison du lac est à 2,2 km du kiosque : 26 min à 5 km/h
        Assert.Equal("A moins de 1h00", Label(Node("maison_lac"), IsochroneRangeType.Time, TransportProfile.FootWalking));

        Kiosk.Boot("Departemental");
        Assert.Equal(lBefore + 6, Ors.Requests);
        Assert.Equal("A moins de 1h00", Label(Node("maison_lac"), IsochroneRangeType.Time, TransportProfile.FootWalking));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WalkRouteFollowsTheServerPathAndIsCached()
    {
        Forget("maison_lac_foot-walking.json");
        Kiosk.Boot("Departemental");
        int lBefore = Ors.Requests;
        JourneyModule.Journey lWalk = Route(Node("maison_lac"), TransportProfile.FootWalking);
        Assert.Equal(lBefore + 1, Ors.Requests);
        Assert.Equal("_", lWalk.gameObject.name);
        GPSCoords[] lPath = lWalk.Direction.DirectionPath_Lambert93.ToArray();
        Assert.Equal(new Vector2(999802, 6543282), lPath[0].ToVector2());
        Assert.True((lPath[lPath.Length - 1].ToVector2() - new Vector2(998603, 6541456)).magnitude < 1);
        Assert.True(Math.Abs(Length(lPath) - lWalk.Distance) < 5, Length(lPath) + " " + lWalk.Distance);
        Assert.True(Math.Abs(lWalk.Distance / (5 / 3.6f) - lWalk.Duration) < 1, lWalk.Duration.ToString());
        Assert.Equal(BaseApplication.GetInstance().CoordSystem.GPSToWorld(lPath[1]).x, lWalk.Points[1].x, 3);

        // Une seconde demande relit le fichier du trajet
        JourneyModule.Journey lAgain = Route(Node("maison_lac"), TransportProfile.FootWalking);
        Assert.Equal(lBefore + 1, Ors.Requests);
        Assert.Equal(lWalk.Distance, lAgain.Distance);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HikeRouteEndsAtTheTrackStart()
    {
        Forget("tour_lac_cycling-regular.json");
        Kiosk.Boot("Departemental");
        JourneyModule.Journey lRide = Route(Node("tour_lac"), TransportProfile.CyclingRegular);
        GPSCoords lEnd = lRide.Direction.DirectionPath_Lambert93.Last();
        Assert.True((lEnd.ToVector2() - new Vector2(998485, 6541328)).magnitude < 1, lEnd.ToString());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LabelsForEachRangeAndTransport()
    {
        Kiosk.Boot("Departemental");
        // Le Balcon de Chamonix est à 370 m du kiosque, la Maison du lac à 2,2 km ; le Tour du lac est un tracé (sans zone)
        Assert.Equal("A moins de 5min", Label(Node("balcon_chamonix"), IsochroneRangeType.Time, TransportProfile.FootWalking));
        Assert.Equal("A moins de 500m à pied", Label(Node("balcon_chamonix"), IsochroneRangeType.Distance, TransportProfile.FootWalking, true));
        Assert.Equal("A moins de 10min à vélo", Label(Node("maison_lac"), IsochroneRangeType.Time, TransportProfile.CyclingRegular, true));
        Assert.Equal("A moins de 5km en voiture", Label(Node("maison_lac"), IsochroneRangeType.Distance, TransportProfile.DrivingCar, true));
        Assert.Equal("A plus de 1h15 à vélo", Label(Node("tour_lac"), IsochroneRangeType.Time, TransportProfile.CyclingRegular, true));
        Assert.Equal("A plus de 30km", Label(Node("tour_lac"), IsochroneRangeType.Distance, TransportProfile.FootWalking));
    }

    // Isochrones refaites avec une autre configuration (le cache statique vidé, comme au démarrage)
    static void Setup(string pConfig)
    {
        string lFile = Path.GetTempFileName();
        File.WriteAllText(lFile, pConfig);
        ConfigurationManager.ChangeConfiguration(lFile);
        typeof(IsochroneModule).GetField("IsoByRangeAndProfile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.True(BaseApplication.GetModule(out IsochroneModule lModule));
        bool lDone = false;
        lModule.StartCoroutine(Run(lModule, () => lDone = true));
        Assert.True(Engine.RunUntil(() => lDone, 100));
        File.Delete(lFile);
    }

    static System.Collections.IEnumerator Run(IsochroneModule pModule, Action pDone)
    {
        yield return pModule.Setup(Style.GetStyle("IsochroneModule"));
        pDone();
    }

    [Fact]
    public void WithoutServerNothingIsCachedAndWithoutIsoCoordTheKioskIsTheCentre()
    {
        Kiosk.Boot("Departemental");
        string lConfig = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config", "Departemental", "config.json")).Replace("\"iso_coord\":[999802,6543282],", "");
        foreach (string lFile in Directory.GetFiles(Cache("Isochrones"), "999787_6543259_*"))
            File.Delete(lFile);

        Setup(lConfig.Replace("127.0.0.1:8766", "127.0.0.1:9"));
        Assert.Empty(Directory.GetFiles(Cache("Isochrones"), "999787_6543259_*"));
        Assert.Equal("A plus de 1h15", Label(Node("maison_lac"), IsochroneRangeType.Time, TransportProfile.FootWalking));

        Setup(lConfig);
        Assert.Equal(6, Directory.GetFiles(Cache("Isochrones"), "999787_6543259_*").Length);
        string lAnswer = File.ReadAllText(Path.Combine(Cache("Isochrones"), "999787_6543259_time_foot-walking.json"));
        SimpleJSON.JSONNode lCenter = SimpleJSON.JSON.Parse(lAnswer)["features"][0]["properties"]["center"];
        GPSCoords lCentre = Conversion.WGS84ToLambert93(new GPSCoords(lCenter[0].AsFloat, lCenter[1].AsFloat));
        Assert.True((lCentre.ToVector2() - new Vector2(999787, 6543259)).magnitude < 1, lCentre.ToString());
        Assert.Empty(Engine.Errors);
    }
}
