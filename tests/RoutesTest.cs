// Isochrones et itinéraires (OpenRouteService, serveur local OrsServer) : libellés « A moins de … » des lieux Departemental,
// trajet du kiosque à un lieu ou au départ d'une randonnée, caches, serveur arrêté, centre sans iso_coord.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ORS;
using UnityEngine;
using Xunit;
using static Kiosk;

public class RoutesTest
{
    /// <summary>
    /// The one OrsServer among the kiosk's local servers. Single throws if there is none or more
    /// than one. The tests read its Requests counter before and after an action to tell a fresh
    /// routing call from a cache read.
    /// </summary>
    static OrsServer Ors => Kiosk.LocalServers.OfType<OrsServer>().Single();

    /// <summary>
    /// Cached server answers sit in sub-folders of streamingAssets/medias: "Isochrones" holds the
    /// zone answers and "journeys" holds the route answers.
    /// </summary>
    static string Cache(string pFolder) => Path.Combine(Application.streamingAssetsPath, "medias", pFolder);

    static void Forget(string pJourney)
    {
        // A journey file that is already absent is skipped, so calling Forget twice is harmless.
        // Deleting the file forces the next tap on that mode to ask the server again.
        if (File.Exists(Path.Combine(Cache("journeys"), pJourney)))
            File.Delete(Path.Combine(Cache("journeys"), pJourney));
    }

    static DataNode Node(string pId) => DataManager.GetInstance().GetNode(pId);

    static string Label(DataNode pNode, IsochroneRangeType pRange, TransportProfile pProfile, bool pTransport = false)
    {
        // The assertion fails the test at once if the IsochroneModule is not registered. The flag
        // pTransport only adds the mode suffix, such as "à pied" or "à vélo", to the label.
        Assert.True(BaseApplication.GetModule(out IsochroneModule lModule));
        return lModule.GetStringOfSmallesZoneValue(pNode, pRange, pProfile, pTransport);
    }

    static Transform Goto(Component pFiche) => pFiche.transform.Find("Tabs/GotoTab/Viewport/GotoTabContent");

    /// <summary>
    /// pMode is one of the row names under Distances: Walk, Cycle, Car or Distance.
    /// </summary>
    static string Value(Component pFiche, string pMode) => Goto(pFiche).Find("Distances/" + pMode + "/Value").GetComponent<UnityEngine.UI.Text>().text;

    // La fiche de pUrl, ouverte comme le fait sa ligne de liste, sur son onglet « Comment s'y rendre »
    static T OpenGoto<T>(string pUrl) where T : Component
    {
        // The fiche is opened through the menu manager, the same way its list line opens it. The
        // 60 frames let it build before FindObjectOfType looks for it.
        BaseApplication.GetInstance().MenuMgr.NavigateTo(pUrl);
        Engine.Run(60);
        T lFiche = UnityEngine.Object.FindObjectOfType<T>();
        // Tapping GotoButton switches the fiche to its goto tab. The distance rows read by Value
        // live on that tab.
        Tap(lFiche.transform.Find("Tabs/Buttons/GotoButton"));
        return lFiche;
    }

    // Le trajet d'un mode tel que la fiche le garde (walkJourney, cycleJourney, carJourney)
    static JourneyModule.Journey Journey(Component pFiche, string pMode) =>
        (JourneyModule.Journey)pFiche.GetType().GetField(pMode + "Journey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pFiche);

    // Longueur (m) d'un tracé Lambert 93, repassé en WGS84
    static double Length(GPSCoords[] pPath)
    {
        // This sums the great-circle (haversine) distance of each pair of consecutive points. It
        // uses a mean Earth radius of 6371008.8 m. A path with fewer than two points gives 0. For
        // example, two points 0.001° of latitude apart give 6371008.8 × 0.001 × π/180 ≈ 111.2 m.
        double lLength = 0;
        for (int i = 1; i < pPath.Length; i++)
        {
            // Each point is converted from Lambert 93 to WGS84 degrees. The next line turns the
            // differences into radians.
            GPSCoords a = Conversion.Lambert93ToWGS84(pPath[i - 1]), b = Conversion.Lambert93ToWGS84(pPath[i]);
            double lLat = (b.latitude - a.latitude) * Math.PI / 180, lLon = (b.longitude - a.longitude) * Math.PI / 180;
            double h = Math.Pow(Math.Sin(lLat / 2), 2) + Math.Cos(a.latitude * Math.PI / 180) * Math.Cos(b.latitude * Math.PI / 180) * Math.Pow(Math.Sin(lLon / 2), 2);
            lLength += 2 * 6371008.8 * Math.Asin(Math.Sqrt(h));
        }
        return lLength;
    }

    /// <summary>
    /// The journey caches for maison_lac are removed first. Without them the goto tab shows
    /// isochrone bands instead of exact trip durations, as the reopening check in the next test
    /// shows.
    /// </summary>
    [Fact]
    public void BootMakesSixIsochronesOnceAndTheGotoTabShowsTheirLabels()
    {
        foreach (string lMode in new[] { "foot-walking", "cycling-regular", "driving-car" })
            Forget("maison_lac_" + lMode + ".json");
        Kiosk.Boot("Departemental");
        // The first boot leaves the folder in place. Deleting the whole folder makes the following
        // boot request every isochrone from the server.
        Directory.Delete(Cache("Isochrones"), true);
        int lBefore = Ors.Requests;
        Kiosk.Boot("Departemental");
        // Six files means three profiles times two range kinds, time and distance. The file names
        // start with the kiosk's iso_coord, 999564_6542904.
        Assert.Equal(6, Directory.GetFiles(Cache("Isochrones"), "999564_6542904_*.json").Length);
        // There is exactly one request per file, so no zone is fetched twice.
        Assert.Equal(lBefore + 6, Ors.Requests);

        // La Maison du lac est à 1,7 km du kiosque : 21 min à pied (5 km/h), 7 min à vélo (15 km/h), 3 min en voiture (40 km/h)
        DrarimexFicheService lFiche = OpenGoto<DrarimexFicheService>("/departement/loisirs/maison_lac");
        Assert.Equal(1, lFiche.transform.Find("Tabs/GotoTab").GetComponent<CanvasGroup>().alpha);
        Kiosk.AssertReadable(lFiche);
        Assert.Equal("12 route du Lac\n74000 Lacville", Goto(lFiche).Find("Adresse/AddressText").GetComponent<UnityEngine.UI.Text>().text);
        // No journey is cached yet, so each value is the smallest band bound that contains the
        // place. For example, 21 min on foot falls under the 25 min band.
        Assert.Equal(new[] { "A moins de 25min", "A moins de 10min", "A moins de 5min", "A moins de 5km" }, new[] { "Walk", "Cycle", "Car", "Distance" }.Select(m => Value(lFiche, m)));

        Kiosk.Boot("Departemental");
        // This third boot finds all six files and makes no new request.
        Assert.Equal(lBefore + 6, Ors.Requests);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ModeTapsDrawTheServerRoutesAndReopeningReadsTheirCache()
    {
        foreach (string lMode in new[] { "foot-walking", "driving-car" })
            Forget("maison_lac_" + lMode + ".json");
        Kiosk.Boot("Departemental");
        DrarimexFicheService lFiche = OpenGoto<DrarimexFicheService>("/departement/loisirs/maison_lac");
        // The counter is read after the fiche is open, so the asserts below count only the taps on
        // the mode rows.
        int lBefore = Ors.Requests;
        Transform lWalk = Goto(lFiche).Find("Distances/Walk"), lCar = Goto(lFiche).Find("Distances/Car");
        Tap(lWalk);
        // The walk journey file was just deleted, so this first tap costs one server request.
        Assert.Equal(lBefore + 1, Ors.Requests);
        JourneyModule.Journey lRoute = Journey(lFiche, "walk");
        Assert.True(lRoute.gameObject.activeSelf);
        Assert.Equal("_", lRoute.gameObject.name);
        // Le tracé du serveur, du kiosque à la Maison du lac : sa longueur, sa durée à 5 km/h
        GPSCoords[] lPath = lRoute.Direction.DirectionPath_Lambert93.ToArray();
        Assert.Equal(new Vector2(999564, 6542904), lPath[0].ToVector2());
        // The path starts exactly at the kiosk and ends within 1 m of the place.
        Assert.True((lPath[lPath.Length - 1].ToVector2() - new Vector2(998603, 6541456)).magnitude < 1);
        // The haversine length of the drawn path must agree with the server's distance within 5 m.
        Assert.True(Math.Abs(Length(lPath) - lRoute.Distance) < 5, Length(lPath) + " " + lRoute.Distance);
        // 5 km/h is 5/3.6 ≈ 1.389 m/s. So a route of 1700 m would take about 1224 s, checked
        // within 1 s.
        Assert.True(Math.Abs(lRoute.Distance / (5 / 3.6f) - lRoute.Duration) < 1, lRoute.Duration.ToString());
        Assert.Equal(Utils.SecondDurationToString(lRoute.Duration), Value(lFiche, "Walk"));
        Assert.Matches(@" min$", Value(lFiche, "Walk"));
        // The distance label uses one decimal in the invariant culture. For example, 1712 m gives
        // "1.7km".
        Assert.Equal((lRoute.Distance / 1000).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "km", Value(lFiche, "Distance"));
        Assert.Equal(new Color(230 / 255f, 120 / 255f, 0), lWalk.Find("Icon").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(new Color(0, 90 / 255f, 160 / 255f), lCar.Find("Icon").GetComponent<UnityEngine.UI.Image>().color);

        // La voiture : un trajet de plus, celui à pied caché ; de nouveau à pied : sans requête
        Tap(lCar);
        Assert.Equal(lBefore + 2, Ors.Requests);
        Assert.True(Journey(lFiche, "car").gameObject.activeSelf);
        Assert.False(lRoute.gameObject.activeSelf);
        CameraManager lCamera = BaseApplication.GetInstance().CameraMgr;
        // The test waits until the camera is back in Basic mode, so the target computed next is
        // the camera's resting place and not a point mid-flight.
        Assert.True(Engine.RunUntil(() => lCamera.Mode == CamMode.Basic, 120));
        Vector3 lAboveTheWalk = lCamera.CenteringCoordsOn(lRoute.Points);
        Tap(lWalk);
        // The walk journey object still exists, so this second walk tap costs no request.
        Assert.Equal(lBefore + 2, Ors.Requests);
        Assert.True(lRoute.gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => lCamera.Mode == CamMode.Basic, 120)); // la caméra vole au-dessus du trajet
        Assert.True((lCamera.GetPos() - lAboveTheWalk).magnitude < 0.01f, lCamera.GetPos() + " " + lAboveTheWalk);
        Assert.False(Journey(lFiche, "car").gameObject.activeSelf);

        // L'onglet Description cache les trajets, la fermeture de la fiche les détruit
        Tap(lFiche.transform.Find("Tabs/Buttons/DescriptionButton"));
        Assert.False(lRoute.gameObject.activeSelf);
        BaseApplication.GetInstance().MenuMgr.NavigateTo("/departement/loisirs");
        Engine.Run(60);
        // Unity's bool conversion of a destroyed object is false. So this checks that closing the
        // fiche destroyed the route object.
        Assert.False(lRoute.gameObject);

        // Rouverte, la fiche relit les trajets de leurs fichiers
        lFiche = OpenGoto<DrarimexFicheService>("/departement/loisirs/maison_lac");
        // The journey file now exists, so the reopened fiche shows the exact walk duration instead
        // of the isochrone band.
        Assert.Equal(Utils.SecondDurationToString(lRoute.Duration), Value(lFiche, "Walk"));
        Assert.Equal((Journey(lFiche, "car").Distance / 1000).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " km", Value(lFiche, "Distance"));
        Tap(Goto(lFiche).Find("Distances/Walk"));
        // The count is still two: both routes come from their files.
        Assert.Equal(lBefore + 2, Ors.Requests);
        Assert.Empty(Engine.Errors);
    }

    // Le trajet d'une rando finit au départ de son tracé ; une fiche du ski (son seul contenu : sa position) a ses trois trajets
    [Fact]
    public void HikeRouteEndsAtTheTrackStartAndSkiFichesGetTheirThreeRoutes()
    {
        // The hike route and the three ski routes are deleted so that each of them is fetched from
        // the server.
        Forget("tour_lac_foot-walking.json");
        foreach (string lMode in new[] { "foot-walking", "cycling-regular", "driving-car" })
            Forget("domaine_aiguilles_" + lMode + ".json");
        Kiosk.Boot("Departemental");
        DrarimexFicheRando lFiche = OpenGoto<DrarimexFicheRando>("/departement/randonnees/tour_lac");
        Kiosk.AssertReadable(lFiche);
        Assert.Equal("A plus de 1h15 à pied", Value(lFiche, "Walk")); // un tracé n'a pas de zone
        Tap(Goto(lFiche).Find("Distances/Walk"));
        GPSCoords lEnd = Journey(lFiche, "walk").Direction.DirectionPath_Lambert93.Last();
        // The walk route ends within 1 m of the hike track's starting point, not at the track's
        // centre.
        Assert.True((lEnd.ToVector2() - new Vector2(998485, 6541328)).magnitude < 1, lEnd.ToString());
        // After the tap, the "A plus de" text is replaced by the route's duration in minutes.
        Assert.Matches(@"^\d+ min$", Value(lFiche, "Walk"));

        DrarimexFicheService lSki = OpenGoto<DrarimexFicheService>("/departement/ski/domaine_aiguilles");
        foreach (string lMode in new[] { "Walk", "Cycle", "Car" })
        {
            Tap(Goto(lSki).Find("Distances/" + lMode));
            // The lower-case mode picks the private field, so "Walk" reads walkJourney.
            Assert.True(Journey(lSki, lMode.ToLower()).gameObject.activeSelf, lMode);
            // The pattern rejects "0 min", so every ski route has a duration of at least one
            // minute.
            Assert.Matches(@"^[1-9]\d* min$", Value(lSki, lMode));
        }
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// These labels come straight from the module, without any fiche open. tour_lac has no zone, so
    /// it falls back to "A plus de" with the largest bound: 1h15 for time and 30km for distance.
    /// </summary>
    [Fact]
    public void LabelsForEachRangeAndTransport()
    {
        Kiosk.Boot("Departemental");
        // Le Balcon de Chamonix est à 450 m du kiosque, la Maison du lac à 1,7 km ; le Tour du lac est un tracé (sans zone)
        Assert.Equal("A moins de 10min", Label(Node("balcon_chamonix"), IsochroneRangeType.Time, TransportProfile.FootWalking));
        Assert.Equal("A moins de 500m à pied", Label(Node("balcon_chamonix"), IsochroneRangeType.Distance, TransportProfile.FootWalking, true));
        Assert.Equal("A moins de 10min à vélo", Label(Node("maison_lac"), IsochroneRangeType.Time, TransportProfile.CyclingRegular, true));
        Assert.Equal("A moins de 5km en voiture", Label(Node("maison_lac"), IsochroneRangeType.Distance, TransportProfile.DrivingCar, true));
        // Joining 2.5 to a string formats it with the current culture, so the expected text
        // follows the machine's decimal separator.
        Assert.Equal("A moins de " + 2.5 + "km à vélo", Label(Node("maison_lac"), IsochroneRangeType.Distance, TransportProfile.CyclingRegular, true));
        Assert.Equal("A plus de 1h15 à vélo", Label(Node("tour_lac"), IsochroneRangeType.Time, TransportProfile.CyclingRegular, true));
        Assert.Equal("A plus de 30km", Label(Node("tour_lac"), IsochroneRangeType.Distance, TransportProfile.FootWalking));

        // Un lieu à 3 km à l'ouest, dans la fiche service générique (FicheServiceBase) : son bloc TimeToGo
        DataNode lNode = new DataNode("ouest", "/departement/ouest", SimpleJSON.JSON.Parse("{\"behaviour\":{\"main\":{\"template\":\"FicheServiceBase\"}}}"), "Ouest");
        // The point is 999564 − 996564 = 3000 m west of the kiosk.
        lNode.MapObject = MapObject.CreateMapObject(SimpleJSON.JSON.Parse("{\"type\":\"Point\",\"coordinates\":[996564,6542904]}"), lNode, null);
        var lFiche = (FicheServiceBase)BaseApplication.GetInstance().MenuMgr.CreateMenu(lNode, BaseApplication.GetInstance().MainCanvas.transform);
        Engine.Run(10);
        // At 5, 15 and 40 km/h, the 3000 m take 36, 12 and 4.5 min. These fall under the 1h00,
        // 15min and 5min bands.
        Assert.Equal("A moins de 1h00 à pied\nA moins de 15min en vélo\nA moins de 5min en voiture", lFiche.transform.Find("TimeToGo/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Empty(Engine.Errors);
    }

    // Isochrones refaites avec une autre configuration (le cache statique vidé, comme au démarrage)
    static void Setup(string pConfig)
    {
        // The configuration goes through a temporary file, which is deleted once the isochrones
        // are rebuilt.
        string lFile = Path.GetTempFileName();
        File.WriteAllText(lFile, pConfig);
        ConfigurationManager.ChangeConfiguration(lFile);
        // Setting the static cache to null stops Setup from reusing the zones built for the
        // previous configuration.
        typeof(IsochroneModule).GetField("IsoByRangeAndProfile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.True(BaseApplication.GetModule(out IsochroneModule lModule));
        bool lDone = false;
        lModule.StartCoroutine(Run(lModule, () => lDone = true));
        // The test fails if Setup does not finish within 100 frames.
        Assert.True(Engine.RunUntil(() => lDone, 100));
        File.Delete(lFile);
    }

    static System.Collections.IEnumerator Run(IsochroneModule pModule, Action pDone)
    {
        // This wrapper exists only to raise the done flag after the module's Setup coroutine has
        // run to its end.
        yield return pModule.Setup(Style.GetStyle("IsochroneModule"));
        pDone();
    }

    [Fact]
    public void WithoutServerNothingIsCachedAndWithoutIsoCoordTheKioskIsTheCentre()
    {
        Kiosk.Boot("Departemental");
        // Without iso_coord, the test expects the files to be named after 999550_6542881, the
        // centre used in place of iso_coord.
        string lConfig = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config", "Departemental", "config.json")).Replace("\"iso_coord\":[999564,6542904],", "");
        foreach (string lFile in Directory.GetFiles(Cache("Isochrones"), "999550_6542881_*"))
            File.Delete(lFile);

        // The routing host is moved from port 8766 to port 9, so the requests fail.
        Setup(lConfig.Replace("127.0.0.1:8766", "127.0.0.1:9"));
        // Failed requests leave no file behind, so the next Setup has to ask again.
        Assert.Empty(Directory.GetFiles(Cache("Isochrones"), "999550_6542881_*"));
        // With no zones at all, even the nearby maison_lac gets the fallback label.
        Assert.Equal("A plus de 1h15", Label(Node("maison_lac"), IsochroneRangeType.Time, TransportProfile.FootWalking));

        Setup(lConfig);
        Assert.Equal(6, Directory.GetFiles(Cache("Isochrones"), "999550_6542881_*").Length);
        string lAnswer = File.ReadAllText(Path.Combine(Cache("Isochrones"), "999550_6542881_time_foot-walking.json"));
        SimpleJSON.JSONNode lCenter = SimpleJSON.JSON.Parse(lAnswer)["features"][0]["properties"]["center"];
        GPSCoords lCentre = Conversion.WGS84ToLambert93(new GPSCoords(lCenter[0].AsFloat, lCenter[1].AsFloat));
        // The centre in the server's answer, converted back to Lambert 93, lies within 1 m of the
        // kiosk centre.
        Assert.True((lCentre.ToVector2() - new Vector2(999550, 6542881)).magnitude < 1, lCentre.ToString());
        Assert.Empty(Engine.Errors);
    }
}
