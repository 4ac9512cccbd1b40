// Bibliothèques de géométrie : polygone, point le plus proche, interpolations, Lambert-93 ⇄ WGS84.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GeometryTest
{
    [Fact]
    public void ShapesAndNearestPoints()
    {
        // One ring of a 10 × 10 square in the XZ plane, closed by repeating its first point.
        List<List<Vector3>> lSquare = new List<List<Vector3>> { new List<Vector3> { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10), new Vector3(0, 0, 10), new Vector3(0, 0, 0) } };
        Assert.True(Geometry.InsideShape(new Vector3(5, 0, 5), lSquare));
        // A point at x = 15 lies outside the square.
        Assert.False(Geometry.InsideShape(new Vector3(15, 0, 5), lSquare));
        // La distance rendue est au carré
        Assert.Equal(new Vector3(5, 0, 0), Mathfx.GetNearestPoint(new Vector3(5, 0, 5), new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0) }, out float lSqrDistance));
        // The nearest point (5, 0, 0) is 5 away, so the distance returned is 25.
        Assert.Equal(25f, lSqrDistance, 4);
    }

    [Fact]
    public void Interpolations()
    {
        Assert.Equal(5f, Mathfx.Hermite(0f, 10f, 0.5f), 4);
        // At t = 0.25 the eased factor is 0.25² × (3 − 2 × 0.25) = 0.15625, times 10 gives 1.5625.
        Assert.Equal(1.5625f, Mathfx.Hermite(0f, 10f, 0.25f), 4);
        // Par le plus court chemin, à travers 0°
        Assert.Equal(360f, Mathfx.Clerp(350f, 10f, 0.5f), 4);
        // From 10 back to 350 the halfway value is 0.
        Assert.Equal(0f, Mathfx.Clerp(10f, 350f, 0.5f), 4);
    }

    [Fact]
    public void Lambert93RoundTrip()
    {
        (double lX, double lY) = Conversion.WGS84ToLambert93(2.3522, 48.8566);
        // Lambert-93 metres, checked to the nearest whole metre.
        Assert.Equal(652469.0, lX, 0);
        Assert.Equal(6862035.3, lY, 0);
        (double lLon, double lLat) = Conversion.Lambert93ToWGS84(lX, lY);
        Assert.Equal(2.3522, lLon, 6);
        Assert.Equal(48.8566, lLat, 6);
    }
}
