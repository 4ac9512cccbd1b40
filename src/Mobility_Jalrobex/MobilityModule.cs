/*
 * Mobility module. At setup it needs data nodes for lines, stop areas and stop points, shows them
 * as a 3D group, narrows the camera view and creates the menu canvas for the configured template.
 * It also turns JSON replies from the journey web service into objects. TextToTimesheetInfos gives
 * departure minutes per direction. TextToItineraries gives Itinerary objects made of Path legs and
 * stores them in LastResearch for the result page. An Itinerary builds a coloured track per leg
 * plus start and end flags, all hidden at first, and Show, Hide and Destroy act on all of them
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class MobilityModule : MonoBehaviour, IModule
{
    /// <summary>
    /// Endpoints and keys are read from configuration on every access, with the given defaults when
    /// unset.
    /// </summary>
    public static string preprodUrl => ConfigurationManager.GetInstantSystem("IS_preprod_url", "https://preprod-api.instant-system.com/v3/networks/5");
    public static string preprodKey => ConfigurationManager.GetInstantSystem("IS_preprod_key", "YOUR_PREPROD_API_KEY");
    public static string prodUrl => ConfigurationManager.GetInstantSystem("IS_prod_url", "https://api.instant-system.com/v3/networks/5");
    public static string prodKey => ConfigurationManager.GetInstantSystem("IS_prod_key", "YOUR_PROD_API_KEY");
    public const string URLStart = "/mobility";
    public const string prefabSuffix = "_Mobility";

    IMobilityMenu MobCanvas;
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        DataNode lLinesNode = DataManager.GetInstance().GetNode("mobility_lines");
        DataNode lStopAreasNode = DataManager.GetInstance().GetNode("mobility_stopAreas");
        DataNode lStopPointsNode = DataManager.GetInstance().GetNode("mobility_stopPoints");

        // If any node is missing, setup stops before the menu is made, so MobCanvas stays null and
        // UpdateMenu does nothing.
        if (lLinesNode == null || lStopAreasNode == null || lStopPointsNode == null)
            yield break;

        List<DataNode> lNodes = DataManager.GetInstance().GetNodeAndChildren("mobility_lines");
        lNodes.AddRange(DataManager.GetInstance().GetNodeAndChildren("mobility_stopAreas"));
        lNodes.AddRange(DataManager.GetInstance().GetNodeAndChildren("mobility_stopPoints"));

        BaseApplication.GetInstance().Disp3D.AddGroup("mobility", lNodes);

        BaseApplication.GetInstance().CameraMgr.SetRectView(new Rect(0.2f, 0.2f, 0.5f, 0.5f), new Rect(0.2f, 0.2f, 0.5f, 0.5f));

        // Prefab name is the template name plus _Mobility, so template Light gives Light_Mobility.
        string page = ConfigurationManager.GetTemplate() + prefabSuffix;
        GameObject lGo;
        MobCanvas = (IMobilityMenu)Utils.CreateObjectWithInterface(page, typeof(IMobilityMenu), out lGo);
        MobCanvas.Init();

        MobCanvas.RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        MobCanvas.RectTr.anchoredPosition = Vector2.zero;
        yield break;
    }

    public void UpdateMenu(string url)
    {
        if (MobCanvas != null)
            MobCanvas.UpdateMenu(url);
    }

    public void UpdateModule()
    {
    }

    public void UpdateLanguage()
    {
    }

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    /// <summary>
    /// Accepts any mode and changes nothing.
    /// </summary>
    public bool SetMode(int pMode)
    {
        return true;
    }

    #region Instant_system

    

    public List<TimeSheetInfos> TextToTimesheetInfos(string jsonTxt)
    {
        var lInfos = JSON.Parse(jsonTxt);

        List<TimeSheetInfos> lRes = new List<TimeSheetInfos>();

        // A reply that fails to parse or has no directions gives an empty list.
        if (lInfos != null &&
            lInfos["directions"] != null &&
            lInfos["directions"].Count > 0)
        {
            for (int i = 0; i < lInfos["directions"].Count; i++)
            {
                lRes.Add(new TimeSheetInfos(lInfos["directions"][i]));
            }
        }


        return lRes;
    }


    public class TimeSheetInfos
    {
        public readonly string Direction;
        public readonly string Direction_Display;

        public readonly Dictionary<int, List<int>> MinutesByHour;

        /// <summary>
        /// Fills MinutesByHour from the hours array: hour 8 with departures 5 and 35 gives
        /// MinutesByHour[8] = [5, 35]. The same hour appearing twice makes Add throw.
        /// </summary>
        public TimeSheetInfos(JSONNode pScheduleDirectionNode)
        {
            Direction = pScheduleDirectionNode["direction"]["direction"];
            Direction_Display = pScheduleDirectionNode["direction"]["display"];

            MinutesByHour = new Dictionary<int, List<int>>();
            JSONNode lHourNode = pScheduleDirectionNode["hours"];

            for (int i = 0; i < lHourNode.Count; i++)
            {
                List<int> lMinutes = new List<int>();
                for (int j = 0; j < lHourNode[i]["minutes"].Count; j++)
                {
                    lMinutes.Add(lHourNode[i]["minutes"][j]["departure"].AsInt);
                }

                MinutesByHour.Add(lHourNode[i]["hour"].AsInt, lMinutes);
            }
        }
    }

    public List<Itinerary> LastResearch;
    public List<Itinerary> TextToItineraries(string jsonTxt)
    {
        var lInfos = JSON.Parse(jsonTxt);

        List<Itinerary> lRes = new List<Itinerary>();

        // The raw reply is written to result.json in the working directory, overwriting it on each
        // call.
        File.WriteAllText("result.json", jsonTxt );

        try
        {
            GPSCoords lStart = new GPSCoords(lInfos["from"]["lon"].AsFloat, lInfos["from"]["lat"].AsFloat);
            GPSCoords lEnd = new GPSCoords(lInfos["to"]["lon"].AsFloat, lInfos["to"]["lat"].AsFloat);
        }
        catch (Exception e)
        {
        }
        // Without a journeys array the result is empty but still replaces LastResearch.
        if (lInfos["journeys"] != null)
        {
            for (int i = 0; i < lInfos["journeys"].Count; i++)
            {
                Itinerary lItiniary = new Itinerary();
                lItiniary.RefNode = lInfos["journeys"][i];
                lItiniary.Modes = new List<Itinerary.Mode>();
                JSONNode lJourney = lInfos["journeys"][i];
                JSONNode lPaths = lJourney["paths"];
                if (lPaths != null)
                {
                    for (int j = 0; j < lPaths.Count; j++)
                    {
                        Path lTempPath = new Path(lPaths[j]);
                        lItiniary.Paths.Add(lTempPath);
                    }
                }

                // Mode names must match the enum names exactly, or they become UNKNOWN. TRAM is
                // folded into BUS, so tram journeys appear under the bus button of the results
                // page.
                for ( int m=0;m<lJourney["modes"].Count;m++)
                {
                    Itinerary.Mode lMod;
                    if (!Enum.TryParse((string)lJourney["modes"][m], out lMod))
                        lMod = Itinerary.Mode.UNKNOWN;
                    if (lMod == Itinerary.Mode.TRAM)
                        lMod = Itinerary.Mode.BUS;
                    lItiniary.Modes.Add(lMod);
                }

                // Every itinerary ends with at least one mode, which the results page relies on
                // when it groups times by Modes[0].
                if (lItiniary.Modes.Count == 0)
                    lItiniary.Modes.Add(Itinerary.Mode.WALK);

                // All itineraries share the reply's overall from and to points, read as lon then
                // lat.
                lItiniary.GPSStartPoint = new GPSCoords(lInfos["from"]["lon"].AsFloat, lInfos["from"]["lat"].AsFloat);
                lItiniary.GPSEndPoint = new GPSCoords(lInfos["to"]["lon"].AsFloat, lInfos["to"]["lat"].AsFloat);
                // Dates are parsed with the current culture; DateTime.Parse throws on text it
                // cannot read, which aborts the whole parse.
                lItiniary.ArrivalTime = System.DateTime.Parse(lJourney["arrivaldatetime"]);
                lItiniary.StartTime = System.DateTime.Parse(lJourney["realstartdatetime"]);
                // Total times arrive in seconds, so 1500 becomes 25 minutes.
                lItiniary.TotalTime = TimeSpan.FromSeconds(lJourney["totaltime"].AsFloat);
                lItiniary.TotalTimeWalk = TimeSpan.FromSeconds(lJourney["totaltimewalker"].AsFloat);
                lItiniary.Criterion = lJourney["criterion"];

                lRes.Add(lItiniary);
            }
        }

        LastResearch = lRes;

        return lRes;
    }

    /// <summary>
    /// One leg of an itinerary holds its shape decoded to WGS84 points, its mode, timing, distance
    /// and line colour, and the track object built from them.
    /// </summary>
    public class Path
    {
        public Itinerary.Mode Mode;
        public GPSCoords[] WGSPoints;
        public TimeSpan TotalTime;
        public DateTime StartTime;
        public DateTime ArrivalTime;
        public float Distance;

        public JSONNode PathNode;

        public GameObject TrackGO;

        public Color Color;

        public Vector3[] WorldPoints;
        public Path(JSONNode pNode)
        {
            string lPoints = pNode["shape"];
            // A missing or empty shape gives zero points, so this leg adds no points to the
            // itinerary's WorldPoints.
            if (!string.IsNullOrEmpty(lPoints))
            {
                var lPointsTemp = Utils.DecodePolylinePoints(pNode["shape"]);

                WGSPoints = lPointsTemp.ToArray();
            }
            else
            {
                Debug.LogError("shape null");
                Debug.Log(pNode.ToString());
                WGSPoints = new GPSCoords[] { };
            }

            try
            {
                // Unlike the itinerary's mode list, a leg keeps TRAM as its own mode; an unknown
                // or missing name falls back to UNKNOWN.
                Itinerary.Mode lMode = (Itinerary.Mode)Enum.Parse(typeof(Itinerary.Mode), pNode["mode"]);
                Mode = lMode;
            }
            catch
            {
                Mode = Itinerary.Mode.UNKNOWN;
                Debug.LogWarning("Path with an unknown mode : " + pNode["mode"]);
            }

            ArrivalTime = DateTime.Parse(pNode["arrivaldatetime"]);
            StartTime = DateTime.Parse(pNode["startdatetime"]);

            // Duration comes from the two timestamps: 08:05 to 08:20 gives 15 minutes.
            TotalTime = ArrivalTime - StartTime;

            Distance = pNode["distance"];

            PathNode = pNode;


            string colorHex = PathNode["vehiclejourney"]["color"];
            // The colour is a hex string without the hash sign, so 00A0E0 is read as #00A0E0.
            ColorUtility.TryParseHtmlString("#" + colorHex, out Color);
        }

        public void CreateTrack()
        {
            // Public transport legs use their line colour, or red if it cannot be parsed. Bike,
            // walk and car legs are green, white and yellow, and any other mode is black.
            switch (Mode)
            {
                case Itinerary.Mode.BUS:
                case Itinerary.Mode.TRAM:
                case Itinerary.Mode.TRAIN:
                case Itinerary.Mode.AERIALLIFT:
                    string colorHex = PathNode["vehiclejourney"]["color"];
                    Color lineColor;

                    if (ColorUtility.TryParseHtmlString("#" + colorHex, out lineColor))
                        CreateTrack(lineColor);
                    else
                        CreateTrack(Color.red);
                    break;
                case Itinerary.Mode.BIKE:
                    CreateTrack(Color.green);
                    break;
                case Itinerary.Mode.WALK:
                    CreateTrack(Color.white);
                    break;
                case Itinerary.Mode.CAR:
                    CreateTrack(Color.yellow);
                    break;
                default:
                    CreateTrack(Color.black);
                    break;
            }

            // New tracks start hidden; Itinerary.Show reveals them.
            Hide();
        }

        public void CreateTrack(Color lineColor)
        {
            TrackBuilder.TrackInfos lInfos = new TrackBuilder.TrackInfos(Style.GetStyle("default"));

            lInfos.mainColor = lineColor;
            // Points go from WGS84 to Lambert 93 to world space and are then dropped vertically
            // onto the terrain. WorldPoints is set here, and Itinerary.CreateTracks reads it right
            // after.
            GPSCoords[] lCoords = new GPSCoords[WGSPoints.Length];
            for (int i = 0; i < lCoords.Length; i++)
            {
                lCoords[i] = Conversion.WGS84ToLambert93(WGSPoints[i]);
            }
            WorldPoints = BaseApplication.GetInstance().CoordSystem.GPSToWorld(lCoords);
            WorldPoints = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(WorldPoints);
            TrackGO = TrackBuilder.CreateTrack(WorldPoints, lInfos, "name");
        }

        public void Show()
        {
            if (TrackGO != null)
                TrackGO.SetActive(true);
        }

        public void Hide()
        {
            if (TrackGO != null)
                TrackGO.SetActive(false);
        }

        public void Destroy()
        {
            if (TrackGO != null)
                GameObject.Destroy(TrackGO);
        }
        
    }

    public class Itinerary
    {
        public enum Mode
        {
            WALK,
            BIKE,
            TRAM,
            BUS,
            CAR,
            TRAIN,
            AERIALLIFT,
            UNKNOWN
        }


        /// <summary>
        /// Filled in reply order by TextToItineraries; the results page groups times by the first
        /// entry.
        /// </summary>
        public List<Mode> Modes = new List<Mode>();

        public GPSCoords GPSStartPoint;
        public GPSCoords GPSEndPoint;

        public List<Path> Paths = new List<Path>();

        public TimeSpan TotalTime;
        public TimeSpan TotalTimeWalk;

        public DateTime StartTime;
        public DateTime ArrivalTime;

        public string Criterion;

        public JSONNode RefNode;

        public Vector3[] WorldPoints;

        public GameObject startObj;
        public GameObject endObj;

        /// <summary>
        /// Call this after Paths is filled. It builds every leg's track, joins their world points
        /// in leg order, then places a green start flag and a red end flag.
        /// </summary>
        public void CreateTracks()
        {
            var lPoints = new List<Vector3>();

            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].CreateTrack();
                lPoints.AddRange(Paths[i].WorldPoints);
            }

            WorldPoints = lPoints.ToArray();

            startObj = CreateFlag(GPSStartPoint, Color.green);
            endObj = CreateFlag(GPSEndPoint, Color.red);
        }

        GameObject CreateFlag(GPSCoords wgs, Color pColor)
        {
            GPSCoords lPoint = Conversion.WGS84ToLambert93(wgs);
            Vector3 lWorldPosition = BaseApplication.GetInstance().CoordSystem.GPSToWorld(lPoint);
            lWorldPosition = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(lWorldPosition);

            GameObject lFlag = GameObject.Instantiate(Resources.Load<GameObject>("ItineraryFlag"));
            lFlag.transform.position = lWorldPosition;
            // The flag root starts inactive while all its children are switched on, so Show and
            // Hide only need to toggle the root.
            lFlag.gameObject.SetActive(false);
            for (int i = 0; i < lFlag.transform.childCount; i++)
            {
                lFlag.transform.GetChild(i).gameObject.SetActive(true);
            }

            // Only the first Renderer found, inactive ones included, gets the colour.
            lFlag.GetComponentInChildren<Renderer>(true).material.color = pColor;

            return lFlag;
        }

        public void Show()
        {
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Show();
            }

            startObj?.SetActive(true);
            endObj?.SetActive(true);

        }

        public void Hide()
        {
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Hide();
            }

            startObj?.SetActive(false);
            endObj?.SetActive(false);
        }

        /// <summary>
        /// Removes every leg's track and both flags.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < Paths.Count; i++)
            {
                Paths[i].Destroy();
            }

            GameObject.Destroy(startObj);
            GameObject.Destroy(endObj);
        }
    }

    #endregion

}
