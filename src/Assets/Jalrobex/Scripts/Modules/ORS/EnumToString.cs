using System;

namespace ORS
{
    public static class EnumToString
    {
        public static string Convert(TransportProfile pProfile) => throw new NotImplementedException();

        public static string Convert(IsochroneRangeType pRangeType) => throw new NotImplementedException();
    }
}
