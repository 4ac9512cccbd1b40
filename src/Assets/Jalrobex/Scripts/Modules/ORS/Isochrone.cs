using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ORS
{
    public class Isochrone
    {
        public List<int> range { get; private set; }
        public Dictionary<int, List<List<Vector2>>> IsoZonesLambert93 { get; private set; }

        public Isochrone(string pFile, TransportProfile pProfile, List<Vector2> pPoints, List<int> pRanges, IsochroneRangeType pRangeType) => throw new NotImplementedException();

        public IEnumerator GetIsochrones() => throw new NotImplementedException();
    }
}
