/*
 * Builds isochrone zones around points. GetIsochrones reads the saved answer file when it exists;
 * otherwise it posts locations, ranges and range type through OrsRequest, which saves the answer
 * and passes it to Read. Read adds each returned value to range in ascending order and maps that
 * value to its rings, converted to Lambert 93. Callers wait for the coroutine before reading the
 * properties, which stay empty if the request fails.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ORS
{
    public class Isochrone
    {
        /// <summary>
        /// Rounded values found in the answer, sorted after each Read; they are the keys of
        /// IsoZonesLambert93.
        /// </summary>
        public List<int> range { get; private set; }
        public Dictionary<int, List<List<Vector2>>> IsoZonesLambert93 { get; private set; }

        private readonly string mFile;
        private readonly TransportProfile mProfile;
        private readonly List<Vector2> mPoints;
        private readonly List<int> mRanges;
        private readonly IsochroneRangeType mRangeType;

        // pPoints : centres (lon, lat) WGS84 ; pRanges : en mètres (Distance) ou en secondes (Time) ; pFile : cache de la réponse
        public Isochrone(string pFile, TransportProfile pProfile, List<Vector2> pPoints, List<int> pRanges, IsochroneRangeType pRangeType)
        {
            mFile = pFile;
            mProfile = pProfile;
            mPoints = pPoints;
            mRanges = pRanges;
            mRangeType = pRangeType;
            range = new List<int>();
            IsoZonesLambert93 = new Dictionary<int, List<List<Vector2>>>();
        }

        // Le fichier s'il existe, sinon la réponse du service (écrite dans le fichier) ; rien si la requête échoue
        public IEnumerator GetIsochrones()
        {
            // The file is checked before any request, so with the same file name the saved zones
            // come back whatever the current profile, points or ranges.
            if (File.Exists(mFile))
            {
                Read(JSON.Parse(File.ReadAllText(mFile)));
                yield break;
            }

            JSONObject lBody = new JSONObject();
            JSONArray lLocations = new JSONArray();
            foreach (Vector2 lPoint in mPoints)
                lLocations[-1] = OrsRequest.LonLat(lPoint);
            JSONArray lRanges = new JSONArray();
            foreach (int lRange in mRanges)
                lRanges[-1] = lRange;
            lBody["locations"] = lLocations;
            lBody["range"] = lRanges;
            // Distance gives "distance", any other value "time".
            lBody["range_type"] = EnumToString.Convert(mRangeType);
            yield return OrsRequest.Post("/v2/isochrones/" + EnumToString.Convert(mProfile), lBody, mFile, Read);
        }

        // Un polygone par plage (properties.value), par valeur croissante : ses anneaux fermés, en Lambert 93 (x, y)
        private void Read(JSONNode pAnswer)
        {
            JSONNode lFeatures = pAnswer["features"];
            for (int i = 0; i < lFeatures.Count; i++)
            {
                // Rounding makes a value such as 599.9 land on the key 600.
                int lValue = Mathf.RoundToInt(lFeatures[i]["properties"]["value"].AsFloat);
                JSONNode lRings = lFeatures[i]["geometry"]["coordinates"];
                List<List<Vector2>> lZone = new List<List<Vector2>>();
                for (int r = 0; r < lRings.Count; r++)
                {
                    List<Vector2> lRing = new List<Vector2>();
                    for (int p = 0; p < lRings[r].Count; p++)
                    {
                        (double x, double y) = Conversion.WGS84ToLambert93(lRings[r][p][0].AsFloat, lRings[r][p][1].AsFloat);
                        lRing.Add(new Vector2((float)x, (float)y));
                    }
                    // Closes an open ring: A,B,C becomes A,B,C,A. A ring that is already closed is
                    // kept as it is, and an empty ring stays empty.
                    if (lRing.Count > 0 && lRing[0] != lRing[lRing.Count - 1])
                        lRing.Add(lRing[0]);
                    lZone.Add(lRing);
                }
                range.Add(lValue);
                // A repeated value overwrites the earlier zone here but is added to range again.
                IsoZonesLambert93[lValue] = lZone;
            }
            // Ascending sort, so range[0] is the smallest value whatever order the answer used.
            range.Sort();
        }
    }
}
