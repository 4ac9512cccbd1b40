using System;

namespace ORS
{
    public static class EnumToString
    {
        // Noms des profils et des types de plage dans l'API OpenRouteService (et dans les noms des fichiers de cache)
        public static string Convert(TransportProfile pProfile)
        {
            switch (pProfile)
            {
                case TransportProfile.DrivingCar:
                    return "driving-car";
                case TransportProfile.CyclingRegular:
                    return "cycling-regular";
                default:
                    return "foot-walking";
            }
        }

        public static string Convert(IsochroneRangeType pRangeType)
        {
            return pRangeType == IsochroneRangeType.Distance ? "distance" : "time";
        }
    }
}
