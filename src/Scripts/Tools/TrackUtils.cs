/*
 * Treats an array of points as a polyline track and converts between positions and fractions of
 * its total length. The constructor builds cumulative segment lengths. GetSeg searches these
 * lengths for the segment that holds a fraction, and GetPosOnTrack interpolates within that
 * segment. GetPercent goes the other way, from a world position to a fraction.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackUtils
{

    // Constructor
    public TrackUtils(Vector3[] pTrackPoints)
    {
        track = pTrackPoints;

        // Compute total length of track
        dummySegLengths.Clear();
        float lLength = 0;
        for (int i = 1; i < track.Length; i++)
        {
            lLength += (track[i] - track[i - 1]).magnitude;
            dummySegLengths.Add(lLength);
        }
        // The track needs at least two points; with fewer, the list is empty and indexing its last
        // entry throws.
        TotalLength = dummySegLengths[dummySegLengths.Count - 1];
    }

    public float TotalLength { get; private set; }

    public Vector3[] track;

    /// <summary>
    /// Entry i is the distance from track[0] to track[i+1]; for the points (0,0,0), (3,0,0),
    /// (3,4,0) the list holds 3 and 7.
    /// </summary>
    private List<float> dummySegLengths = new List<float>();

    public float GetPercent(Vector3 pPosition, bool second = false)
    {
        float percent;
        bool skip = false;
        Vector3 nearest = Mathfx.GetNearestPoint(pPosition, track, out percent);
        for (int i = 0; i < track.Length - 1; i++)
        {
            if (Mathfx.PointOnWhichSideOfLineSegment(track[i], track[i + 1], nearest) == 0)
            {
                // When second is set, the first segment that contains the nearest point is skipped
                // and the next match is used.
                if (!skip && second)
                    skip = true;
                else
                    return ((i > 0 ? dummySegLengths[i - 1] : 0f) + (nearest - track[i]).magnitude) / TotalLength;
            }
        }
        return 0;
    }


    public int GetSeg(float t)
    {
        if (dummySegLengths != null && dummySegLengths.Count > 0)
        {
            t = Mathf.Clamp(t, 0, 1f);
            float lTrackLength = dummySegLengths[dummySegLengths.Count - 1];
            float lDistance = t * lTrackLength;

            // Figure out which segment this falls on
            int lSeg = 0;
            // With lengths 3 and 7 and t of 0.5, the distance 3.5 exceeds 3, so segment 1 is
            // returned.
            while (lDistance > dummySegLengths[lSeg])
            {
                lSeg++;
            }
            return lSeg;
        }
        return 0;
    }

    public Vector3 GetPosOnTrack(float perc, out Vector3 forward)
    {
        // Get segment #
        int lSeg = GetSeg(perc);

        // convert our t value into new space
        float lDistance = perc * TotalLength;

        // The distance becomes a 0–1 fraction of the segment: 3.5 on segment 1 gives (3.5-3)/4 =
        // 0.125.
        if (lSeg > 0)
        {
            lDistance -= dummySegLengths[lSeg - 1];
            lDistance /= dummySegLengths[lSeg] - dummySegLengths[lSeg - 1];
        }
        else
            lDistance /= dummySegLengths[0];

        // Find our position
        Vector3 p1 = track[lSeg];    // start point of line segment
        Vector3 p2 = track[lSeg + 1];    // end point

        forward = (p2 - p1).normalized;
        return Vector3.Lerp(p1, p2, lDistance);
    }
}
