/*
 * Fetches or reloads one route. The file constructor parses a saved answer at once. The request
 * constructor only stores its parameters, and GetDirection posts them through OrsRequest, which
 * writes the answer to that same file and then calls Read. Read turns the first route into Lambert
 * 93 points and takes its distance and duration from the summary.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ORS
{
    public class Direction
    {
        public float Distance { get; private set; }
        public float Duration { get; private set; }
        public List<GPSCoords> DirectionPath_Lambert93 { get; private set; }

        private readonly string mFile;
        private readonly TransportProfile mProfile;
        private readonly List<Vector2> mPoints;
        private readonly bool mInstructions;
        private readonly string mLanguage;

        // Itinéraire déjà calculé, relu de son fichier
        public Direction(string pFile)
        {
            // The list exists even without a file, so callers get an empty path, not null.
            DirectionPath_Lambert93 = new List<GPSCoords>();
            mFile = pFile;
            // Without the file, Distance and Duration stay 0 and this constructor requests
            // nothing.
            if (File.Exists(pFile))
                Read(JSON.Parse(File.ReadAllText(pFile)));
        }

        // pPoints : étapes (lon, lat) WGS84 ; GetDirection le demande au service et l'écrit dans pFile
        public Direction(string pFile, TransportProfile pProfile, List<Vector2> pPoints, bool pInstructions, string pLanguage)
        {
            DirectionPath_Lambert93 = new List<GPSCoords>();
            mFile = pFile;
            mProfile = pProfile;
            mPoints = pPoints;
            mInstructions = pInstructions;
            mLanguage = pLanguage;
        }

        public IEnumerator GetDirection()
        {
            JSONObject lBody = new JSONObject();
            JSONArray lCoordinates = new JSONArray();
            foreach (Vector2 lPoint in mPoints)
                lCoordinates[-1] = OrsRequest.LonLat(lPoint);
            lBody["coordinates"] = lCoordinates;
            lBody["instructions"] = new JSONBool(mInstructions);
            lBody["language"] = mLanguage;
            // Read runs only on success; otherwise the path stays empty and the numbers stay 0.
            yield return OrsRequest.Post("/v2/directions/" + EnumToString.Convert(mProfile) + "/geojson", lBody, mFile, Read);
        }

        // Le tracé du premier itinéraire en Lambert 93, sa longueur (m) et sa durée (s)
        private void Read(JSONNode pAnswer)
        {
            // Only the first feature is read; any others in the answer are ignored.
            JSONNode lRoute = pAnswer["features"][0];
            JSONNode lPath = lRoute["geometry"]["coordinates"];
            for (int i = 0; i < lPath.Count; i++)
            {
                DirectionPath_Lambert93.Add(Conversion.WGS84ToLambert93(new GPSCoords(lPath[i][0].AsFloat, lPath[i][1].AsFloat)));
            }
            Distance = lRoute["properties"]["summary"]["distance"].AsFloat;
            Duration = lRoute["properties"]["summary"]["duration"].AsFloat;
        }
    }
}
