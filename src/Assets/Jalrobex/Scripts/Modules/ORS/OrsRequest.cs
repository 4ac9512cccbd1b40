/*
 * Sends JSON requests to OpenRouteService and builds their [lon, lat] arrays. Post saves each
 * successful answer to a file before parsing it and handing it to the caller.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace ORS
{
    // Requête POST d'un corps JSON au service OpenRouteService (ors_url, clé ors_key) : la réponse est écrite dans pFile
    // puis passée à pAnswer, en cas de succès seulement
    static class OrsRequest
    {
        public static IEnumerator Post(string pPath, JSONNode pBody, string pFile, Action<JSONNode> pAnswer)
        {
            // The URL is the configured base plus the caller's path, e.g.
            // "/v2/isochrones/foot-walking".
            UnityWebRequest lRequest = new UnityWebRequest(ConfigurationManager.GetOrsUrl() + pPath, "POST");
            lRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(pBody.ToString()));
            lRequest.downloadHandler = new DownloadHandlerBuffer();
            lRequest.SetRequestHeader("Content-Type", "application/json");
            // The configured key is sent as the raw Authorization header value.
            lRequest.SetRequestHeader("Authorization", ConfigurationManager.GetOrsKey());
            yield return lRequest.SendWebRequest();
            // On failure only a warning is logged: no file is written and pAnswer is not called.
            if (lRequest.error != null)
            {
                Debug.LogWarning("OpenRouteService " + pPath + " : " + lRequest.error);
                yield break;
            }
            // The file is written before parsing, so it holds the raw text even if pAnswer throws.
            File.WriteAllText(pFile, lRequest.downloadHandler.text);
            pAnswer(JSON.Parse(lRequest.downloadHandler.text));
        }

        // [lon, lat]
        public static JSONArray LonLat(Vector2 pPoint)
        {
            JSONArray lPoint = new JSONArray();
            lPoint[0] = new JSONNumber(pPoint.x);
            lPoint[1] = new JSONNumber(pPoint.y);
            return lPoint;
        }
    }
}
