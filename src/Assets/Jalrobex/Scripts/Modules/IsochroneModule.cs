/*
 * Computes, once per run, reachability zones around one configured site for three transport
 * profiles, both by distance and by travel time, and answers which zone a map point falls in.
 * Setup stores the style and runs GenerateAllIsochrones. That method resolves the site, builds a
 * file path per range type and profile, and yields GenerateIsochrone six times in sequence, so
 * each Isochrone finishes before the next starts. Results go into a static dictionary shared by
 * every instance. GetSmallestZoneValue and GetStringOfSmallesZoneValue read that dictionary, so
 * they need Setup to have completed first; until then the dictionary is null.
 */
using ORS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Menu entry that ties a style enumeration to IsochroneModule as a module-type menu.
/// </summary>
public class IsochroneModuleStyle : InfosEnum
{
    public IsochroneModuleStyle(string name, InfosType type, string description) : base(name, type, description)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "IsochroneModule";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Module;
    }
}

public class IsochroneModule : MonoBehaviour, IModule
{
    /// <summary>
    /// Range steps per profile, in metres for Distance and in seconds for Time, each list
    /// ascending. The list sent with each request comes from here. The last entry of each list is
    /// the bound printed in the "A plus de" text when a point lies beyond every zone, e.g. 30000
    /// for walking distance.
    /// </summary>
    private static Dictionary<IsochroneRangeType, Dictionary<TransportProfile, List<int>>> rangesByTypeAndProfile = new Dictionary<IsochroneRangeType, Dictionary<TransportProfile, List<int>>>()
    {
        {
            IsochroneRangeType.Distance, new Dictionary<TransportProfile, List<int>>()
            {
                { TransportProfile.DrivingCar, new List<int>(){ 1000, 5000, 10000, 25000, 50000, 75000, 100000, 120000} },
                { TransportProfile.CyclingRegular, new List<int>(){ 500, 1000, 2500, 5000, 10000, 20000, 25000, 35000, 50000, 80000}},
                { TransportProfile.FootWalking, new List<int>(){ 100, 200, 500, 1000, 2000, 5000, 10000, 30000 }}
            }
        },
        {
            IsochroneRangeType.Time, new Dictionary<TransportProfile, List<int>>()
            {
                { TransportProfile.DrivingCar, new List<int>(){ 300, 600, 900, 1500, 3600 } },
                { TransportProfile.CyclingRegular, new List<int>(){ 300, 600, 900, 1500, 3600, 4500 } },
                { TransportProfile.FootWalking, new List<int>(){ 300, 600, 900, 1500, 3600, 4500 } }
            }
        }
    };
    /// <summary>
    /// Null until the first GenerateAllIsochrones. Because it is static, the six Isochrone results
    /// are built once and reused by every instance and by later Setup calls.
    /// </summary>
    private static Dictionary<IsochroneRangeType, Dictionary<TransportProfile, Isochrone>> IsoByRangeAndProfile = null;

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
        yield return GenerateAllIsochrones();
    }

    IEnumerator GenerateAllIsochrones()
    {
        // The guard runs before any yield, and the dictionary is assigned right after it. A second
        // call, even one made while the first is still awaiting requests, therefore returns at
        // once instead of adding duplicate profile keys.
        if (IsoByRangeAndProfile != null)
            yield break;

        IsoByRangeAndProfile = new Dictionary<IsochroneRangeType, Dictionary<TransportProfile, Isochrone>>();
        IsoByRangeAndProfile.Add(IsochroneRangeType.Distance, new Dictionary<TransportProfile, Isochrone>());
        IsoByRangeAndProfile.Add(IsochroneRangeType.Time, new Dictionary<TransportProfile, Isochrone>());
    
        var coordLambert = GPSCoords.Zero;
        // Falls back to the table coordinate when no isochrone coordinate is configured. The
        // Lambert 93 value names the files, and its WGS84 conversion is what goes into the
        // requests.
        if (!ConfigurationManager.IsoCoord(out coordLambert))
            // should not go in that case
            coordLambert = ConfigurationManager.TabCoord;
        var coordWGS = Conversion.Lambert93ToWGS84(coordLambert);
        string isoFolder = Path.Combine(MediaManager.GetInstance().MediaFolder, "Isochrones");
        // Creates the Isochrones folder under the media folder when it is absent, so the
        // per-profile paths point into an existing directory.
        Directory.CreateDirectory(isoFolder);
        // Example: longitude 800000 and latitude 6500000 give a base of
        // ".../Isochrones/800000_6500000"; GenerateIsochrone then appends the range type and the
        // profile.
        string baseFilename = Path.Combine(isoFolder, coordLambert.longitude.ToString() + "_" + coordLambert.latitude.ToString());

        // Each request is awaited in turn, so the six run one after another rather than in
        // parallel.
        yield return GenerateIsochrone(baseFilename, coordWGS, IsochroneRangeType.Distance, ORS.TransportProfile.DrivingCar);
        yield return GenerateIsochrone(baseFilename, coordWGS, IsochroneRangeType.Distance, ORS.TransportProfile.CyclingRegular);
        yield return GenerateIsochrone(baseFilename, coordWGS, IsochroneRangeType.Distance, ORS.TransportProfile.FootWalking);
        yield return GenerateIsochrone(baseFilename, coordWGS, IsochroneRangeType.Time, ORS.TransportProfile.DrivingCar);
        yield return GenerateIsochrone(baseFilename, coordWGS, IsochroneRangeType.Time, ORS.TransportProfile.CyclingRegular);
        yield return GenerateIsochrone(baseFilename, coordWGS, IsochroneRangeType.Time, ORS.TransportProfile.FootWalking);
    }

    IEnumerator GenerateIsochrone(string baseFilename, GPSCoords wgs, IsochroneRangeType range, ORS.TransportProfile trProfile)
    {
        // Packs the coordinates as (longitude, latitude), the order in which the Isochrone
        // receives its single location.
        var dumbyWGS = new Vector2(wgs.longitude, wgs.latitude);

        string rangeTypeStr = ORS.EnumToString.Convert(range); 
        string trProfileStr = ORS.EnumToString.Convert(trProfile);
        string filename = baseFilename + "_" + rangeTypeStr + "_" + trProfileStr + ".json";
        // The step list for this range type and profile is taken from the static table, so the
        // requested zones match the values later returned by GetSmallestZoneValue.
        var lIso = new Isochrone(filename, trProfile, new List<Vector2>() { dumbyWGS }, rangesByTypeAndProfile[range][trProfile], range);
        yield return lIso.GetIsochrones();
        // The entry is stored only after GetIsochrones has been awaited, so a present entry holds
        // a finished request.
        IsoByRangeAndProfile[range].Add(trProfile, lIso);
    }

    /// <summary>
    /// Returns the first value in iso.range whose zone contains the node's point. It returns
    /// int.MaxValue when the node has no Point map object or the point lies in no zone. It throws
    /// if called before this range and profile have been stored.
    /// </summary>
    public int GetSmallestZoneValue(DataNode pData, IsochroneRangeType range, TransportProfile trProfile)
    {
        var iso = IsoByRangeAndProfile[range][trProfile];
        if (pData.MapObject != null && pData.MapObject is Point)
        {
            var worldPos = (pData.MapObject as Point).GPSCoord.ToVector3();
            for (int i = 0; i < iso.range.Count; ++i)
            {
                // Each zone is a list of rings of 2D Lambert 93 points. The points are lifted onto
                // the XZ plane (y becomes z, height 0) so InsideShape can compare them with the
                // point's 3D position.
                var polygon = new List<List<Vector3>>();
                var ring = iso.IsoZonesLambert93[iso.range[i]];
                for (int j = 0; j < ring.Count; ++j)
                {
                    var ringPts = new List<Vector3>();
                    for (int k = 0; k < ring[j].Count; ++k)
                    {
                        ringPts.Add(new Vector3(ring[j][k].x, 0, ring[j][k].y));
                    }
                    polygon.Add(ringPts);
                }

                if (Geometry.InsideShape(worldPos, polygon, false))
                {
                    return iso.range[i];
                }
            }
        }
        // int.MaxValue is the "outside every zone" value that GetStringOfSmallesZoneValue tests
        // for.
        return int.MaxValue;
    }

    /// <summary>
    /// Builds a French phrase from the matched zone. For example, 900 seconds gives "A moins de
    /// 15min", 3600 gives "A moins de 1h00", and 2500 metres gives "A moins de 2.5km", with the
    /// decimal separator taken from the current culture. Outside all zones it uses the last table
    /// entry instead, e.g. 4500 seconds gives "A plus de 1h15".
    /// </summary>
    public string GetStringOfSmallesZoneValue(DataNode pData, IsochroneRangeType range, TransportProfile trProfile, bool specifyTransport = false)
    {
        var str = new StringBuilder();
        var bestVal = GetSmallestZoneValue(pData, range, trProfile);
        if (bestVal != int.MaxValue)
        {
            str.Append("A moins de");
            switch (range)
            {
                case IsochroneRangeType.Time:
                    TimeSpan timeSpan = new TimeSpan(0, 0, bestVal);
                    if (timeSpan.Hours != 0)
                        str.Append(" " + timeSpan.Hours + "h" + timeSpan.Minutes.ToString("00"));
                    else
                        str.Append(" " + timeSpan.Minutes + "min");
                break;
                case IsochroneRangeType.Distance:
                    if (bestVal < 1000)
                        str.Append(" " + bestVal + "m");
                    else
                        str.Append(" " + (bestVal/1000.0) + "km");
                break;
            }
        }
        else
        {
            str.Append("A plus de");
            // Uses the largest configured step. The division here is integer division, so 120000
            // metres prints as 120km.
            var bestVal2 = rangesByTypeAndProfile[range][trProfile].Last();
            switch (range)
            {
                case IsochroneRangeType.Time:
                    TimeSpan timeSpan = new TimeSpan(0, 0, bestVal2);
                    str.Append(" " + timeSpan.Hours + "h" + timeSpan.Minutes.ToString("00"));
                break;
                case IsochroneRangeType.Distance:
                    str.Append(" " + (bestVal2 / 1000) + "km");
                break;
            }
        }

        // Appends the travel-mode phrase for the three listed profiles; any other profile adds
        // nothing.
        if (specifyTransport)
        {
            switch (trProfile)
            {
                case TransportProfile.CyclingRegular:
                    str.Append(" à vélo");
                break;
                case TransportProfile.DrivingCar:
                    str.Append(" en voiture");
                break;
                case TransportProfile.FootWalking:
                    str.Append(" à pied");
                break;
            }
        }

        return str.ToString();
    }

    /// <summary>
    /// Each module need to have this because it comes from the IModule interface
    /// </summary>
    public void UpdateModule()
    {
    }

    public void UpdateLanguage()
    {
        //language has changed
    }
}
