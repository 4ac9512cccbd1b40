/*
 * Sends an HTTP request from a coroutine with UnityWebRequest and reports the outcome through a
 * callback. A non-empty pData goes out as a UTF-8 JSON body, and an apiKey header is always added.
 * The operation is polled every half second. The callback gets an error flag and the response text
 * before the request is disposed.
 */
using System.Collections;
using System;
using UnityEngine.Networking;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using System.Text;
using System.Timers;

public class WebRequestUtils
{
    public static IEnumerator SendRequest(string pUrl, string pRequestType = "GET", string pData = "", Action<bool, string> pCallBack = null)
    {
        using (UnityWebRequest request = new UnityWebRequest(pUrl, pRequestType))
        {
            request.downloadHandler = new DownloadHandlerBuffer();

            if (pData != "")
            {
                Debug.Log(pData);

                var bodyRaw = System.Text.Encoding.UTF8.GetBytes(pData);
                request.uploadHandler = new UploadHandlerRaw(bodyRaw);
                request.SetRequestHeader("Content-Type", "application/json");
            }

            request.SetRequestHeader("apiKey", "YOUR_API_KEY");


            var lOp = request.SendWebRequest();

            WaitForSeconds lWaitHalf = new WaitForSeconds(0.5f);
            while (!lOp.isDone)
            {
                Debug.Log("Requesting : " + pUrl);
                yield return lWaitHalf;
            }

            if (pCallBack != null)
            {
                // The first argument is true on a network or HTTP error.
                pCallBack(request.isNetworkError || request.isHttpError, request.downloadHandler.text);
            }
        }
    }
}
