using System;
using UnityEngine;

public class MoveOnTrack : MonoBehaviour
{
    public void Init(Vector3[] pPoints, TrackBuilder.Track_Object pTrackObject, bool pIsSecond, float pMovePercent) => throw new NotImplementedException();
}
