/*
 * How isochrone ranges are measured: Distance in metres, Time in seconds.
 */
namespace ORS
{
    public enum IsochroneRangeType
    {
        Distance,
        Time
    }
}
