/*
 * Builds and reuses routes from a configured default centre to a data node, turning each ORS
 * direction into an inactive track object. GetTrackFromDefaultCenter first calls
 * JourneyAlreadyCalculated, which looks for the node's per-profile JSON file from
 * GetJourneyFilepath and rebuilds the journey from it. Otherwise it resolves both endpoints,
 * requests a direction that is given that same file path, and builds the journey through
 * CreateJourney. Results reach the caller only through the callback.
 */
using ORS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class JourneyModuleStyle : InfosEnum
{
    public JourneyModuleStyle(string name, InfosType type, string description) : base(name, type, description)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "JourneyModule";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }
}

public class JourneyModule : MonoBehaviour, IModule
{
    /// <summary>
    /// A default Journey has a null gameObject, Points and Direction, and its Distance and Duration
    /// then read 0. This is what callers receive when the node has no usable map object.
    /// </summary>
    public struct Journey
    {
        public readonly GameObject gameObject;
        public readonly Vector3[] Points;
        public readonly ORS.Direction Direction;

        public float Distance { get { return Direction == null ? 0 : Direction.Distance; } }
        public float Duration { get { return Direction == null ? 0 : Direction.Duration; } }

        public Journey(GameObject go, Vector3[] points, ORS.Direction direction)
        {
            this.gameObject = go;
            this.Points = points;
            this.Direction = direction;
        }
    }

    private Style currentStyle;

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        currentStyle = pStyle;
        yield break;
    }

    public void UpdateModule()
    {
    }

    public void UpdateLanguage()
    {
        //language has changed
    }

    /// <summary>
    /// Example: node id "42" gives "&lt;media&gt;/journeys/42_&lt;profile&gt;.json". The folder is
    /// created on every call so the path always points into an existing directory.
    /// </summary>
    public string GetJourneyFilepath(DataNode pNode, ORS.TransportProfile pProfile)
    {
        string journeyFilename = pNode.Id + "_" + ORS.EnumToString.Convert(pProfile);
        string path = Path.Combine(MediaManager.GetInstance().MediaFolder, "journeys");
        Directory.CreateDirectory(path);
        return Path.Combine(path, journeyFilename + ".json");
    }

    /// <summary>
    /// Returns true with a rebuilt journey when the file exists. Otherwise it returns false with a
    /// default Journey, because the out parameter must be assigned on every path.
    /// </summary>
    public bool JourneyAlreadyCalculated(DataNode pNode, ORS.TransportProfile pProfile, out Journey oJourney, Style pStyle = null)
    {
        // file name would be "node_id"_"transport_profile" .json 
        // if already exist, creation will then be quick
        var file = GetJourneyFilepath(pNode, pProfile);
        if (System.IO.File.Exists(file))
        {
            var dir = new ORS.Direction(file);
            oJourney = CreateJourney(dir, pStyle);
            return true;
        }
        oJourney = new Journey();
        return false;
    }

    /// <summary>
    /// The direction path is in Lambert 93. It is converted to world positions and then dropped
    /// vertically onto the terrain before the track is built, so the line follows the ground. The
    /// track is left inactive for the caller to show, and a null style falls back to the one stored
    /// by Setup.
    /// </summary>
    private Journey CreateJourney(ORS.Direction lDir, Style pStyle = null)
    {
        var coordSys = BaseApplication.GetInstance().CoordSystem;
        var points = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(coordSys.GPSToWorld(lDir.DirectionPath_Lambert93.ToArray()));

        var dirGo = TrackBuilder.CreateTrack(points, pStyle == null ? currentStyle : pStyle, "_");

        dirGo.SetActive(false);

        return new Journey(dirGo, points, lDir);
    }

    public IEnumerator GetTrackFromDefaultCenter(DataNode pNode, ORS.TransportProfile pProfile, UnityAction<Journey> pCallback, Style pStyle = null)
    {
        Debug.Log("start get journey");
        // if already exist, creation will then be quick
        if (JourneyAlreadyCalculated(pNode, pProfile, out Journey journey, pStyle))
        { 
            pCallback?.Invoke(journey);
            yield break;
        }

        var center = GPSCoords.Zero;
        if (!ConfigurationManager.DefaultCenterForJourneyCoord(out center))
            // should not go in that case
            center = ConfigurationManager.TabCoord;
        // The centre and the destination are both treated as Lambert 93 and converted to WGS84
        // before the request.
        center = Conversion.Lambert93ToWGS84(center);
        bool isPoint = pNode.MapObject is Point;
        bool isTrack = pNode.MapObject is Track;
        // Only Point and Track map objects give a usable destination; anything else is reported
        // through a default Journey.
        if (pNode.MapObject == null || (!isPoint && !isTrack))
        {
            // error, no map object?
            Debug.Log("not a point or a track!");
            pCallback?.Invoke(new Journey());
            yield break;
        }

        // A track's destination is its first world point, converted back to GPS coordinates.
        var dest = isPoint 
            ? (pNode.MapObject as Point).GPSCoord 
            : BaseApplication.GetInstance().CoordSystem.WorldToGPS((pNode.MapObject as Track).Points[0]);

        dest = Conversion.Lambert93ToWGS84(dest);

        string file = GetJourneyFilepath(pNode, pProfile);
        // load
        var pts = new List<Vector2>() { center.ToVector2(), dest.ToVector2() };

        var lDir = new ORS.Direction(file, pProfile, pts, false, "fr");
        yield return lDir.GetDirection();

        journey = CreateJourney(lDir, pStyle);
        pCallback?.Invoke(journey);
    }
}
