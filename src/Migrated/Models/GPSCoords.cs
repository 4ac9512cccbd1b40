/*
 * Geographic position stored as three floats, converted to Unity vectors with longitude on x,
 * altitude on y and latitude on z.
 */
using UnityEngine;

public struct GPSCoords
{
    #region Properties

    public float longitude;
    public float altitude;
    public float latitude;
    public static GPSCoords Zero => new GPSCoords(0f, 0f, 0f);

    #endregion

    #region Constructors

    public GPSCoords(float longitude, float altitude, float latitude)
    {
        this.longitude = longitude;
        this.altitude = altitude;
        this.latitude = latitude;
    }

    public GPSCoords(float longitude, float latitude)
    {
        this.longitude = longitude;
        this.altitude = 0f;
        this.latitude = latitude;
    }

    #endregion

    #region Methods

    public Vector3 ToVector3()
    {
        return new Vector3(longitude, altitude, latitude);
    }

    /// <summary>
    /// Drops altitude: x is longitude and y is latitude.
    /// </summary>
    public Vector2 ToVector2()
    {
        return new Vector2(longitude, latitude);
    }

    #endregion
    

    public override string ToString()
    {
        return "< lon=" + longitude.ToString() +
            ", alt=" + altitude.ToString() +
            ", lat=" + latitude.ToString() + " >";
    }
}
