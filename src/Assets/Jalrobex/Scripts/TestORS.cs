/*
 * Test component whose Start coroutine requests driving-distance isochrones from 5 to 120 km
 * around one fixed (longitude, latitude) point, using iso.json as the file path.
 */
using ORS;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestORS : MonoBehaviour
{
    IEnumerator Start()
    {
        Vector2 Roanne = new Vector2(3.090063f, 45.773853f);

        var dir = new ORS.Direction("tmp.json");
        var isoDist = new Isochrone("iso.json", TransportProfile.DrivingCar, new List<Vector2>() { Roanne }, new List<int>()
        { 120000, 90000, 50000, 25000, 10000, 5000 }, IsochroneRangeType.Distance);
        yield return isoDist.GetIsochrones();
    }
}
