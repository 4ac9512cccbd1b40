/*
 * Turns a MultiLineString feature into a track. LoadObject calls ConvertPoints, which reads each
 * line, tries to chain the lines end to end into one ordered route, thins that route and projects
 * it onto the terrain, and computes length and altitude range. If chaining succeeds, Simulable is
 * set and CreateGameObject builds one track. Otherwise each line is kept in MultiPoints and drawn
 * as its own child object. LoadObject must run first, since CreateGameObject reads the flag and
 * the point data it leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;
using System.Linq;

public class MultiTrack : Track
{
    /// <summary>
    /// One terrain-projected world array per input line, filled only when chaining fails;
    /// CreateGameObject draws each entry separately.
    /// </summary>
    List<Vector3[]> MultiPoints = new List<Vector3[]>();

    public MultiTrack(): base()
    {
    }

    public override GameObject CreateGameObject(AMapModule pModule, string pLanguage = "fr")
    {
        if (mGO == null)
        {
            RefModule = pModule;
            if (Simulable)
            {
                DataNode refNode = DataManager.GetInstance().GetNode(Data.Id, "fr");
                // For a non-French language, the object built for the French node of the same data
                // is cloned, and the clone's selectable is pointed back at this instance so
                // selection resolves here.
                if (refNode != null && pLanguage != "fr")
                {
                    mGO = GameObject.Instantiate(refNode.MapObject.gameObject);
                    mGO.name = "duplicate";
                    mGO.GetComponentInChildren<PritetroSelectable>(true).mapObj = this;
                }
                else
                {
                    mGO = TrackBuilder.CreateTrack(this, Data.Behaviour.WorldStyle);
                }
            }
            else
            {
                // Unchained case: an empty parent named after the data URL holds one child per
                // MultiPoints entry; a line that fails to build is logged and skipped while the
                // others still appear.
                mGO = new GameObject(Data.Url);
                for (int i = 0; i < MultiPoints.Count; ++i)
                {
                    GameObject track = TrackBuilder.CreateMutiTrack(MultiPoints[i], Data.Behaviour.WorldStyle, this);
                    if (track != null)
                    {
                        track.transform.SetParent(mGO.transform);
                    }
                    else
                    {
                        Debug.LogError("Issue with MultiTrack : " + Data.Url);
                    }


                }
            }
        }
        return mGO;
    }

    public override bool JSONNodeIsValidToCreateInstance(JSONNode pRoot)
    {
        return pRoot[cTypeTag].Value == "MultiLineString";
    }

    public override void LoadObject(JSONNode pRoot)
    {
        ConvertPoints(pRoot);
        Clickable = true;
    }

    /// <summary>
    /// Smallest of the four distances between an end of one list and an end of the other; both
    /// lists must be non-empty. Example: if track1's last point is 3 from track2's first and every
    /// other pair is farther, the result is 3.
    /// </summary>
    float MinDistanceBetweenEnded(List<GPSCoords> lTrack1, List<GPSCoords> lTrack2)
    {
        return Mathf.Min(Vector3.Distance(lTrack1[0].ToVector3(), lTrack2[0].ToVector3()),
            Vector3.Distance(lTrack1[0].ToVector3(), lTrack2[lTrack2.Count - 1].ToVector3()),
            Vector3.Distance(lTrack1[lTrack1.Count - 1].ToVector3(), lTrack2[0].ToVector3()),
            Vector3.Distance(lTrack1[lTrack1.Count - 1].ToVector3(), lTrack2[lTrack2.Count - 1].ToVector3()));
    }

    /// <summary>
    /// Joins two lists at the endpoint pair MinDistanceBetweenEnded picked, ordering them so the
    /// touching ends meet in the middle. Each distance is recomputed and compared exactly with the
    /// minimum, in the same order, so on ties the first matching pair wins. Reverse changes lTrack2
    /// in place, and that same list object is also held in lCoordsToDraw.
    /// </summary>
    List<GPSCoords> BindTrack(List<GPSCoords> lTrack1, List<GPSCoords> lTrack2)
    {
        List<GPSCoords> lRes = new List<GPSCoords>();
        float dist = MinDistanceBetweenEnded(lTrack1, lTrack2);
        // Start meets start: reversed track2 ends where track1 begins, so track2 then track1 runs
        // continuously.
        if (dist == Vector3.Distance(lTrack1[0].ToVector3(), lTrack2[0].ToVector3()))
        {
            lTrack2.Reverse();
            lRes.AddRange(lTrack2);
            lRes.AddRange(lTrack1);
        }
        else if (dist == Vector3.Distance(lTrack1[0].ToVector3(), lTrack2[lTrack2.Count - 1].ToVector3()))
        {
            lRes.AddRange(lTrack2);
            lRes.AddRange(lTrack1);
        }
        else if (dist == Vector3.Distance(lTrack1[lTrack1.Count - 1].ToVector3(), lTrack2[0].ToVector3()))
        {
            lRes.AddRange(lTrack1);
            lRes.AddRange(lTrack2);
        }
        else if (dist == Vector3.Distance(lTrack1[lTrack1.Count - 1].ToVector3(), lTrack2[lTrack2.Count - 1].ToVector3()))
        {
            // End meets end: track2 is reversed so that its former end follows track1's end.
            lTrack2.Reverse();
            lRes.AddRange(lTrack1);
            lRes.AddRange(lTrack2);
        }
        return lRes;
    }

    protected void ConvertPoints(JSONNode pRoot)
    {
        ICoordinatesSystem coordSystem = BaseApplication.GetInstance().CoordSystem;
        IWorldManager wMng = BaseApplication.GetInstance().WorldMng;

        JSONNode lCoords = pRoot[cCoordinatesTag];
        GPSCoords[] points = null;
        List<List<GPSCoords>> lCoordsToCheck = new List<List<GPSCoords>>();
        List<List<GPSCoords>> lCoordsToDraw = new List<List<GPSCoords>>();

        // Each entry under the coordinates tag is one line, and each of its points is read as a
        // two-float pair.
        for (int i = 0; i < pRoot[cCoordinatesTag].Count; ++i)
        {
            List<GPSCoords> ll = new List<GPSCoords>();
            for (int j = 0; j < pRoot[cCoordinatesTag][i].Count; ++j)
            {
                ll.Add(new GPSCoords(pRoot[cCoordinatesTag][i][j][0].AsFloat, pRoot[cCoordinatesTag][i][j][1].AsFloat));
            }
            // Only lines with more than two distinct points, by GPSCoords equality, take part in
            // chaining; every line is kept for separate drawing.
            if (ll.Distinct().Count() > 2)
                lCoordsToCheck.Add(ll);
            lCoordsToDraw.Add(ll);
        }
        List<GPSCoords> trackOrdered = new List<GPSCoords>();
        // Chaining is tried only if a line qualifies, and the first qualifying line seeds the
        // route.
        Simulable = lCoordsToCheck.Count != 0;
        if (Simulable)
        {
            trackOrdered.AddRange(lCoordsToCheck[0]);
            lCoordsToCheck.RemoveAt(0);
        }

        while (lCoordsToCheck.Count != 0)
        {
            float minimumDist = float.MaxValue;
            int posMinDist = -1;

            // Greedy step: finds the remaining line whose nearest end is closest to either end of
            // the route so far. Scanning downward with a strict less-than gives ties to the
            // highest index.
            for (int i = (lCoordsToCheck.Count - 1); i >= 0; i--)
            {
                float d = MinDistanceBetweenEnded(trackOrdered, lCoordsToCheck[i]);
                if (d < minimumDist)
                {
                    minimumDist = d;
                    posMinDist = i;
                }
            }
            // A gap above 200 means the lines do not form one route, so chaining stops and the
            // separate-drawing path is taken.
            if (minimumDist > 200)
            {
                Simulable = false;
                break;
            }
            trackOrdered = BindTrack(trackOrdered, lCoordsToCheck[posMinDist]);
            lCoordsToCheck.RemoveAt(posMinDist);
        }

        points = trackOrdered.ToArray();

        if (Simulable)
        {
            List<GPSCoords> trackOrderedWithoutRedundantPoints = new List<GPSCoords>();
            int count = points.Length;
            float minDist = 1;
            float maxDist = 1000;
            // Drops points within minDist of the last kept point, not the previous raw one.
            // Example: kept A, then points 0.5 and 1.5 from A: the first is dropped and the second
            // kept. A kept step longer than maxDist only logs a warning.
            for (int i = 0; i < points.Length; ++i)
            {
                if (i == 0)
                {
                    trackOrderedWithoutRedundantPoints.Add(points[i]);
                    continue;
                }
                GPSCoords p1 = trackOrderedWithoutRedundantPoints[trackOrderedWithoutRedundantPoints.Count - 1];
                if (Vector3.Distance(p1.ToVector3(), points[i].ToVector3()) > minDist)
                    trackOrderedWithoutRedundantPoints.Add(points[i]);
                else continue;
                if (Vector3.Distance(p1.ToVector3(), points[i].ToVector3()) > maxDist)
                    Debug.LogWarning("Possible Issue with the track : " + Data.Name);
            }

            // Keeps even indices until at most 21000 points remain; each pass keeps ceil(n/2), so
            // 50000 becomes 25000, then 12500.
            while (trackOrderedWithoutRedundantPoints.Count > 21000)
            {
                List<GPSCoords> finalTrackOrderedWithoutRedundantPoints = new List<GPSCoords>();
                for (int i = 0; i < trackOrderedWithoutRedundantPoints.Count; i += 2)
                {
                    finalTrackOrderedWithoutRedundantPoints.Add(trackOrderedWithoutRedundantPoints[i]);
                }
                trackOrderedWithoutRedundantPoints = finalTrackOrderedWithoutRedundantPoints;
            }
            Points = wMng.VerticalProjectPositionsOnTerrain(coordSystem.GPSToWorld(trackOrderedWithoutRedundantPoints.ToArray()));
            float[] yall = BaseApplication.GetInstance().WorldMng.GetTerrainAltitudeUnder(Points);
            minAltitude = float.MaxValue;
            maxAltitude = float.MinValue;
            Distance = 0;
            for (int i = 0; i < Points.Length; i++)
            {
                if (yall[i] < minAltitude)
                    minAltitude = yall[i];
                if (yall[i] > maxAltitude)
                    maxAltitude = yall[i];
                if (i != 0)
                    Distance += Vector3.Distance(Points[i - 1], Points[i]);
            }
            // Length and altitudes are divided by the coordinate-system scale, and the length is
            // further divided by 1000.
            Distance /= (BaseApplication.GetInstance().CoordSystem.Scale);
            Distance /= 1000;
            minAltitude /= BaseApplication.GetInstance().CoordSystem.Scale;
            maxAltitude /= BaseApplication.GetInstance().CoordSystem.Scale;
        }
        else
        {
            Distance = 0;
            List<Vector3> temp = new List<Vector3>();
            // Every line, including those too short to chain, is projected on its own, and
            // Distance sums only segments within a line, not the gaps between lines.
            for (int i = 0; i < lCoordsToDraw.Count; ++i)
            {
                Vector3[] v3 = wMng.VerticalProjectPositionsOnTerrain(coordSystem.GPSToWorld(lCoordsToDraw[i].ToArray()));
                MultiPoints.Add(v3);
                temp.AddRange(v3);
                for (int j = 0; j < v3.Length; j++)
                {
                    if (j != 0)
                        Distance += Vector3.Distance(v3[j - 1], v3[j]);
                }
            }
            Distance /= (BaseApplication.GetInstance().CoordSystem.Scale);
            Distance /= 1000;

            // Points holds all lines concatenated, so the altitude range and camera framing cover
            // the whole feature.
            Points = temp.ToArray();
            float[] yall = BaseApplication.GetInstance().WorldMng.GetTerrainAltitudeUnder(Points);
            minAltitude = float.MaxValue;
            maxAltitude = float.MinValue;
            for (int i = 0; i < Points.Length; i++)
            {
                if (yall[i] < minAltitude)
                    minAltitude = yall[i];
                if (yall[i] > maxAltitude)
                    maxAltitude = yall[i];
            }
            minAltitude /= BaseApplication.GetInstance().CoordSystem.Scale;
            maxAltitude /= BaseApplication.GetInstance().CoordSystem.Scale;
        }
    }

    public override UnityEngine.Vector3 GetCamPositionToViewObject()
    {
         CameraManager camMng = BaseApplication.GetInstance().CameraMgr;
         // Frames the chained route or all concatenated lines, depending on the path ConvertPoints
         // took.
         return camMng.CenteringCoordsOn(Points);
    }
}
