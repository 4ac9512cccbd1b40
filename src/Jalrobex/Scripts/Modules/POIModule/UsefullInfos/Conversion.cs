using System.Runtime.InteropServices.ComTypes;
using System;
using UnityEngine;

/// <summary>
/// Miscellaneous conversions like projections and QR codes
/// </summary>
public class Conversion
{
    private static double M_PI_2 = 1.57079632679489661923;  /* pi/2 */
    /// <summary>
    /// Convergence threshold in radians for latitudeFromLatitudeISO; 1e-10 rad is well under a
    /// millimetre on the ground (about 0.64 mm on a 6 400 km radius).
    /// </summary>
    private static double DEFAULT_EPS = 1E-10;
    private static double E_WGS84 = 0.08181919106; // WGS84 ellipsoid eccentricity (unitless fraction)
    /// <summary>
    /// Half the eccentricity, used as the exponent in every iteration step.
    /// </summary>
    private static double E2 = E_WGS84 / 2; // used as constant 2 times
    /// <summary>
    /// 3 × π / 180. Lambert93ToWGS84 adds gamma / N to it, so a point with x = XS (gamma 0) maps to
    /// exactly 3° longitude.
    /// </summary>
    private static double LON_MERID_IERS = 0.052359877559829887; // 3 deg initial longitude (radian) of lambert 93 projection

    // constants for reverse projection
    private static double N = 0.725607765;                      // exponent
    private static double C = 11754255.426;                     // constant for the reverse projection
    private static double XS = 700000;                           // x of ori
    private static double YS = 12655612.050;                      // y of ori

    /// <summary>
    /// Calculates latitude from latitudeISO
    /// </summary>
    /// <param name="latISo">Latitude Iso</param>
    /// <returns>Latitude from latitudeISO</returns>
    private static double latitudeFromLatitudeISO(double latISo)
    {
        // First estimate
        double PhiIm1 = 2 * Math.Atan(Math.Exp(latISo)) - M_PI_2;

        // Iterate
        double PhiI = 2 * Math.Atan(Math.Pow((1 + E_WGS84 * Math.Sin(PhiIm1)) / (1 - E_WGS84 * Math.Sin(PhiIm1)), E2) * Math.Exp(latISo)) - M_PI_2;
        // Fixed-point iteration: each step feeds the previous latitude back in until two
        // successive values differ by at most DEFAULT_EPS. A NaN input makes this comparison
        // false, so the loop exits at once and NaN is returned.
        double diff = Math.Abs(PhiI - PhiIm1);
        while (diff > DEFAULT_EPS)
        {
            PhiIm1 = PhiI;
            PhiI = 2 * Math.Atan(Math.Pow((1 + E_WGS84 * Math.Sin(PhiIm1)) / (1 - E_WGS84 * Math.Sin(PhiIm1)), E2) * Math.Exp(latISo)) - M_PI_2;
            diff = Math.Abs(PhiI - PhiIm1);
        }

        // Return latitude
        return PhiI;
    }

    /// <summary>
    /// Transforms an Angle value in radian to degree
    /// </summary>
    /// <param name="angle">Angle in radian</param>
    /// <returns>Angle in degree</returns>
    private static double RadianToDegree(double angle)
    {
        // π rad gives 180°.
        return angle * (180.0 / Math.PI);
    }

    /// <summary> Converts GPSCoords from Lambert 93(Double) to WGS84(Double) </summary>
    /// <param name="coords">Lambert 93 (Double)</param>
    /// <returns> Coordinates converted to WGS84</returns>
    public static GPSCoords Lambert93ToWGS84(GPSCoords coords)
    {
        (double lon, double lat) = Lambert93ToWGS84((double)coords.longitude, (double)coords.latitude);
        // Narrowed to float: near 45° a float resolves about 4e-6 degrees, roughly 0.4 m on the
        // ground.
        return new GPSCoords((float)lon, (float)lat);
    }

    /// <summary>
    /// Converts GPSCoords from Lambert 93 (Double) to WGS84 (Double)
    /// </summary>
    /// <param name="x">longitude</param>
    /// <param name="y">latitude</param>
    /// <returns>Coordinates converted to WGS84</returns>
    public static (double, double) Lambert93ToWGS84(double x, double y)
    {
        // Delta X & Y
        double Delta_X = x - XS;
        // XS and YS are the projection origin. R, the distance from it, sets the latitude; the
        // angle gamma sets the longitude.
        double Delta_Y = y - YS;
        double R = Math.Sqrt(Delta_X * Delta_X + Delta_Y * Delta_Y);

        // Get __gamma
        double gamma = Math.Atan(Delta_X / (-Delta_Y)); // -Delta_Y : Y's direction is reversed.

        // Get L93LatitudeISO from R
        double L93LatitudeISO = -1 / N * Math.Log(Math.Abs(R / C));

        // Return longitude & latitude
        return
        (
            RadianToDegree(LON_MERID_IERS + (gamma / N)),
            RadianToDegree(latitudeFromLatitudeISO(L93LatitudeISO))
        );
    }

    /// <summary>
    /// Converts GPSCoords from WGS84 to Lambert 93
    /// </summary>
    /// <param name="gps">WGS84 coordinates</param>
    /// <returns>Lambert 93 coordinates</returns>
    public static GPSCoords WGS84ToLambert93(GPSCoords gps)
    {
        (double x, double y) = WGS84ToLambert93((double)gps.longitude, (double)gps.latitude);
        // The longitude field now carries the easting and latitude the northing. Near 6 600 000 m
        // a float steps by 0.5 m, so sub-metre precision is lost.
        return new GPSCoords((float)x, (float)y);
    }

    /// <summary>
    /// Convertit les coordonnées d'un point du format WGS84 au format Lambert 93
    /// </summary>
    /// <param name="lon"> Longitude du point à convertir </param>
    /// <param name="lat"> Latitude du point à convertir </param>
    /// <returns>La longitude et la latitude du point correspondant en format Lambert 93</returns>
    public static (double, double) WGS84ToLambert93(double lon, double lat)
    {
        // n and c below depend only on these fixed values, so every call computes the same ones.
        int ellipsoid_a = 6378137;      // valeur exacte en m.
        double ellipsoid_as = 0.08181919106;    // valeur approximative sans unité.
        double lat1 = 0.05235987755982989;      // = 3°x PI/180 = 3°x 0,01745329252  
        double lat2 = 0.8115781021773633;
        double lat0 = 0.767944870877505;        // = 46°x PI/180 = 46°x 0,01745329252  
        double lath = 0.8552113334772214;
        int X0 = 700000;
        int Y0 = 6600000;

        // 0.017453292519943295 is π / 180.
        double lat_rad = 0.017453292519943295 * lat;  // WGS84 en radians.
        double lon_rad = 0.017453292519943295 * lon;

        // Radius of curvature in the prime vertical at lat0 and at lath.
        double m1 = ellipsoid_a / Math.Sqrt(1.0 - ellipsoid_as * ellipsoid_as * Math.Sin(lat0) * Math.Sin(lat0)); double m2 = ellipsoid_a / Math.Sqrt(1.0 - ellipsoid_as * ellipsoid_as * Math.Sin(lath) * Math.Sin(lath));

        // Isometric latitude of lat0. i2, i1 and il below apply the same formula to lath, lat2 and
        // the input latitude. 0.7853981633974483 is π / 4.
        double it = Math.Log(Math.Tan(0.7853981633974483 + lat0 / 2.0) * Math.Pow((1.0 - ellipsoid_as * Math.Sin(lat0)) / (1.0 + ellipsoid_as * Math.Sin(lat0)), ellipsoid_as / 2.0));

        double i2 = Math.Log(Math.Tan(0.7853981633974483 + lath / 2.0) * Math.Pow((1.0 - ellipsoid_as * Math.Sin(lath)) / (1.0 + ellipsoid_as * Math.Sin(lath)), ellipsoid_as / 2.0));

        double i1 = Math.Log(Math.Tan(0.7853981633974483 + lat2 / 2.0) * Math.Pow((1.0 - ellipsoid_as * Math.Sin(lat2)) / (1.0 + ellipsoid_as * Math.Sin(lat2)), ellipsoid_as / 2.0));

        double il = Math.Log(Math.Tan(0.7853981633974483 + lat_rad / 2.0) * Math.Pow((1.0 - ellipsoid_as * Math.Sin(lat_rad)) / (1.0 + ellipsoid_as * Math.Sin(lat_rad)), ellipsoid_as / 2.0));

        // Cone constant taken from lat0 and lath only; lat2 enters solely through i1.
        double n = Math.Log(m2 * Math.Cos(lath) / (m1 * Math.Cos(lat0))) / (it - i2);

        double c = m1 * Math.Cos(lat0) / n * Math.Exp(n * it);

        double xs = Y0 + c * Math.Exp(-1.0 * n * i1);
        // ys is the easting and xs1 the northing. At lon = 3 the sine term is zero, so ys is
        // exactly X0 = 700000.
        double ys = X0 + c * Math.Exp(-1.0 * n * il) * Math.Sin(n * (lon_rad - lat1));
        double xs1 = xs - (c * Math.Exp(-1.0 * n * il) * Math.Cos(n * (lon_rad - lat1)));
        // Returned as (easting, northing), the same order as the x, y arguments of
        // Lambert93ToWGS84.
        return (ys, xs1);
    }

    /// <summary>
    /// Gets the corresponding GPS link for a TrackNode
    /// </summary>
    /// <param name="pNode"> The TrackNode to use </param>
    /// <returns> Returns the GPS link corresponding to the TrackNode</returns>
    public static string GetGeoQRCode(DataNode pNode)
    {
        // The result has the form "geo:lat,lon". Only the bare "geo:" prefix is returned for a
        // null node or map object, an empty track, or any other object type.
        string res = "geo:";

        if (pNode == null || pNode.MapObject == null)
            return res;

        GPSCoords? gps = null;

        if (pNode.MapObject is Point)
        {
            gps = ((Point)pNode.MapObject).GPSCoord;
        }
        else if (pNode.MapObject is Track)
        {
            // Only the first track point is used; it is turned from world space into GPS
            // coordinates.
            Vector3[] p = (pNode.MapObject as Track).Points;
            if (p.Length == 0)
                return res;
            
            Vector3 simuPoint = p[0];
            ICoordinatesSystem coordSystem = BaseApplication.GetInstance().CoordSystem;

            gps = coordSystem.WorldToGPS(simuPoint);
        }

        if (gps != null)
        {
            // Both branches yield Lambert 93 values, converted here to WGS84 degrees.
            gps = Conversion.Lambert93ToWGS84(gps.Value);
            // ToString follows the current culture, which may use a comma as decimal separator.
            // Without the Replace, that comma would merge with the field separator. Latitude comes
            // first.
            res += gps.Value.latitude.ToString().Replace(',', '.') + "," + gps.Value.longitude.ToString().Replace(',', '.');
        }

        return res;
    }

}
