/*
 * Converts between GPS coordinates and world positions, one at a time or by array, with a scale
 * and a settable offset.
 */
using UnityEngine;

public interface ICoordinatesSystem
{
    float Scale { get; }
    Vector2 Offset { get; set; }

    Vector3 GPSToWorld(GPSCoords pGPSCoord);
    Vector3[] GPSToWorld(GPSCoords[] pGPSCoord);
    GPSCoords WorldToGPS(Vector3 pWorldPos);
    GPSCoords[] WorldToGPS(Vector3[] pWorldPos);
}
