/*
 * Moves this object along a track's polyline as a looping preview that leaves a trail. SetTrack
 * stores the points, builds cumulative segment lengths, reads the height offset and styles the
 * trail, and Move relies on that state, so SetTrack has to run before the first Update. Each frame
 * Move advances a fraction of the total length by smoothDeltaTime/8. At the end it waits twice the
 * trail time, then restarts from the first point.
 */
using System.Collections.Generic;
using UnityEngine;

public class Selector : MonoBehaviour
{
    /// <summary>
    /// Cumulative lengths: entry i is the distance along the track from point 0 to point i+1, so
    /// segments of 3 and 4 give [3, 7].
    /// </summary>
    List<float> dummySegLengths = new List<float>();
    private Vector3[] track;
    private bool move = true;
    private float animationFrac;
    float totalLength;
    TrailRenderer lTrail;
    Transform cam;
    float deltaHeight;
    float endReachTime;
    void Update()
    {
        Move();

        if (lTrail != null)
        {
            // Width grows by 0.025 per unit of camera distance with a floor of 0.2, so at 20 units
            // it is 0.5.
            lTrail.widthMultiplier = Mathf.Max(0.2f, Vector3.Distance(transform.position, cam.position) * 0.025f);
        }
    }

    public void SetTrack(Track pTrack, float pStartPercent = 0f)
    {
        cam = BaseApplication.GetInstance().CameraMgr.transform;
        animationFrac = pStartPercent;
        track = pTrack.Points;
        dummySegLengths.Clear();

        try
        {
            // The style value is in real metres and Scale turns it into world units; an exception
            // while reading it sets the offset to zero, and a missing entry keeps the previous
            // value.
            if (pTrack.Data.Behaviour.WorldStyle.InfoExist(TrackStyle.deltaHeight))
            {
                deltaHeight = pTrack.Data.Behaviour.WorldStyle.GetFloat(TrackStyle.deltaHeight);
                deltaHeight *= BaseApplication.GetInstance().CoordSystem.Scale;
            }
        }
        catch
        {
            deltaHeight = 0f;
        }

        transform.position = track[0];

        float tot = 0f;
        for (int i = 1; i < track.Length; i++)
        {
            tot += (track[i] - track[i - 1]).magnitude;
            dummySegLengths.Add(tot);
        }

        // Requires at least two points, since the list gets one entry per segment.
        totalLength = dummySegLengths[dummySegLengths.Count - 1];

        lTrail = GetComponentInChildren<TrailRenderer>();

        //on update la courbe d'épaisseur de la trainée
        AnimationCurve lCurve = new AnimationCurve();
        // Width tapers from full at the head to zero at the tail, and trail points live 0.5 s.
        lCurve.AddKey(0f, 1f);
        lCurve.AddKey(1f, 0f);
        lTrail.widthCurve = lCurve;
        lTrail.time = 0.5f;

        //on update la couleur de la trainée
        Color lColor = pTrack.gameObject.GetComponentInChildren<Renderer>(true).material.color;
        // Lightens the track's material colour by 0.3 per channel, then forces alpha to 0.5 so the
        // trail is translucent.
        lColor += new Color { a = 0.5f, r = 0.3f, g = 0.3f, b = 0.3f };
        lColor.a = 0.5f;
        lTrail.material.color = lColor;
    }

    void Move()
    {
        if (move)
        {
            transform.position = GetPosOnTrack(animationFrac, out Vector3 forward);
            transform.LookAt(transform.position + forward.normalized);
            lTrail.enabled = true;
        }

        // The fraction may pass 1 by one step; GetSeg clamps and Lerp clamps, so the last drawn
        // position sits on the final point.
        if (animationFrac > 1f + Time.smoothDeltaTime)
        {
            animationFrac = 0f;
            endReachTime = Time.time;
            move = false;
        }

        if (move)
        {
            // Speed is a fraction of the whole track, so one pass takes about eight seconds
            // whatever the track length.
            animationFrac += Time.smoothDeltaTime / 8;
        }

        // Waits twice the trail lifetime so the trail fades first; clearing it before restarting
        // avoids a streak from end to start.
        if (!move && Time.time - endReachTime > lTrail.time * 2)
        {
            lTrail.enabled = false;
            transform.position = GetPosOnTrack(0, out _);
            lTrail.Clear();
            move = true;
        }
    }

    Vector3 GetPosOnTrack(float perc, out Vector3 forward)
    {
        var lSegIdx = GetSeg(perc);

        // Turns the global fraction into a fraction inside one segment: with lengths [3, 7] and
        // perc 0.5, 3.5 units falls in segment 1, giving (3.5 - 3) / 4 = 0.125.
        var lCurSegPercentage = perc * totalLength;

        if (lSegIdx > 0)
        {
            lCurSegPercentage -= dummySegLengths[lSegIdx - 1];
            lCurSegPercentage /= dummySegLengths[lSegIdx] - dummySegLengths[lSegIdx - 1];
        }
        else
        {
            lCurSegPercentage /= dummySegLengths[0];
        }

        var pt1 = track[lSegIdx];
        var pt2 = track[lSegIdx + 1];
        forward = (pt2 - pt1).normalized;
        // deltaHeight lifts the point straight up above the track.
        return Vector3.Lerp(track[lSegIdx], track[lSegIdx + 1], lCurSegPercentage) + Vector3.up * deltaHeight;
    }

    private int GetSeg(float t)
    {
        if (dummySegLengths != null && dummySegLengths.Count > 0)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            var total = dummySegLengths[dummySegLengths.Count - 1];
            var current = t * total;

            var curSeg = 0;
            // Linear scan for the first cumulative length at or above the distance; because t is
            // clamped to 1, the scan stops at the last index.
            while (current > dummySegLengths[curSeg])
            {
                curSeg++;
            }

            return curSeg;
        }
        return 0;
    }
}
