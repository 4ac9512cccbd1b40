using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ORS
{
    public class Direction
    {
        public float Distance { get; private set; }
        public float Duration { get; private set; }
        public List<GPSCoords> DirectionPath_Lambert93 { get; private set; }

        public Direction(string pFile) => throw new NotImplementedException();

        public Direction(string pFile, TransportProfile pProfile, List<Vector2> pPoints, bool pInstructions, string pLanguage) => throw new NotImplementedException();

        public IEnumerator GetDirection() => throw new NotImplementedException();
    }
}
