/*
 * Downloads the JSON data files for each configured language into a "json-<language>" folder under
 * streaming assets, French first. DownloadLanguage decides whether to download and then removes
 * stale files. DownloadFiles fetches each URL, reports progress through LoadingManager, and writes
 * each response under a name prefixed with the day's yyyyMMdd date. The static noError flag
 * carries the download outcome back, and old files are deleted only when every request succeeded.
 * The nested coroutines are yielded one after another, so downloads run in order rather than in
 * parallel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System;
using UnityEngine.Networking;

public class DataDownloader
{
    /// <summary>
    /// Setting ignoreDownload before this runs skips every download and cleanup.
    /// </summary>
    public static IEnumerator Setup()
    {
        if (ignoreDownload)
        {
            yield break;
        }
        noError = true;
        List<string> languages = ConfigurationManager.GetLanguages();
        // "fr" is always fetched first, even when it is not in the configured list. Removing it
        // afterwards stops a second download, but only its first occurrence is removed.
        yield return CoroutineObject.GetInstance().StartCoroutine(DownloadLanguage("fr"));
        languages.Remove("fr");
        
        for (int i = 0; i < languages.Count; i++)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(DownloadLanguage(languages[i]));
        }
    }
	
	/// <summary>
	/// Reset at each language. It is cleared by any failed request, or when a demo machine skips
	/// the download, and it guards the cleanup of old files.
	/// </summary>
	private static bool noError = true;
	public static bool ignoreDownload = false;
	
    static IEnumerator DownloadLanguage(string language = "fr")
    {
        LoadingManager.SetInfo("Chargements des langues (" + language + ")");
        noError = true;
         
        string jsonDirPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, "json-" + language);

        //Création directory
        Directory.CreateDirectory(jsonDirPath);

        #region server JSON download

        List<string> urls = ConfigurationManager.GetDataUrl(language);
		
		// With no URLs the method returns before cleanup, so files already in the folder stay.
		if(urls.Count==0)
		{
			yield break;
		}
		
        // Gives a frame for the loading text to appear.
        yield return null;

        // If we are not on a demo machine, force download
        if (!ConfigurationManager.IsDemoMachine() || Directory.GetFiles(jsonDirPath).Length ==0)
        {
            // A demo machine downloads only when its folder holds no files yet.
            yield return CoroutineObject.GetInstance().StartCoroutine(DownloadFiles(jsonDirPath, urls));
        }
        else
        {
            // Marks the run as not fully successful, so the cached files are kept by the cleanup
            // below.
            noError = false;
        }

        List<string> tFilesToRemove = new List<string>();
        string today = DateTime.Now.ToString("yyyyMMdd");
        foreach (string lFile in Directory.GetFiles(jsonDirPath))
        {
            // Deletes every file whose name does not begin with today's date, but only after a
            // fully successful run; one failed URL keeps all older files.
            if (!Path.GetFileName(lFile).StartsWith(today) && noError)
            {
                tFilesToRemove.Add(lFile);
            }
        }

        for (int i = 0; i < tFilesToRemove.Count; i++)
        {
            File.Delete(tFilesToRemove[i]);
        }

        #endregion
    }

    static IEnumerator DownloadFiles(string dirTarget, List<string> urls)
    {
        // Lets other code see that a download is in progress until the loop ends.
        LoadingManager.isDownloading = true;

        int lTimeout;

        // UnityWebRequest timeouts are in seconds. With no cached files the wait is effectively
        // unlimited; when older files exist, the limit is 60 seconds.
        if (Directory.GetFiles(dirTarget).Length == 0)
        {
            lTimeout = int.MaxValue;
        }
        else
        {
            lTimeout = 60;
        }

        // Setting download urls
        for (int i = 0; i < urls.Count; i++)
        {
            // Strips double quotes in place, so the caller's list is changed too.
            urls[i] = urls[i].Replace("\"", string.Empty);
        }

        for (int i = 0; i<urls.Count; i++)
        {
            LoadingManager.SetInfo("Téléchargements des données (00%)");
            yield return null;

            UnityWebRequest lWWW = UnityWebRequest.Get(urls[i]);
            lWWW.timeout = lTimeout;

            var waiter = lWWW.SendWebRequest();

            while (!waiter.isDone)
            {
                // The "00%" format turns a progress of 0.42 into "42%".
                LoadingManager.SetInfo("Téléchargements des données (" + waiter.progress.ToString("00%") +")");
                yield return null;
            }

            bool lSuccess = !lWWW.isHttpError && !lWWW.isNetworkError;
            // One failed URL clears noError for the whole language.
            noError &= lSuccess;

            // Writing json files
            string today = DateTime.Now.ToString("yyyyMMdd");
            // The index comes from the URL's position in the list, so the second URL becomes
            // "<today>_data_1.json" and replaces a file of the same name written earlier that day.
            string filename = today + "_data_" + i + ".json";

            if (lSuccess)
            {
                LoadingManager.SetInfo("Ecritures des fichiers");
                yield return null;

                Stopwatch timer = new Stopwatch();
                timer.Start();

                File.WriteAllText(Path.Combine(dirTarget, filename), lWWW.downloadHandler.text);

                timer.Stop();

                UnityEngine.Debug.Log("Ecritures des fichiers : " + timer.ElapsedMilliseconds + "ms");
                yield return null;
            }
            else
            {
                // A failed request writes no file and the loop goes on to the next URL.
                UnityEngine.Debug.LogError("erreur lors du chargement du fichier de données " + urls[i] + " : " + lWWW.error);
            }
        }

        LoadingManager.isDownloading = false;
    }
}
