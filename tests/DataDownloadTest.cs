/*
 * Runs DataDownloader.Setup against a local ContentServer on port 8775, which serves files from a
 * temporary folder. A successful download is saved under the current date, "_data_" and the url's
 * index in data_urls_<language>, and it replaces the older files of that language. A url that
 * fails leaves that language's old files in place and does not stop the other urls or languages.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataDownloadTest
{
    // DataDownloader.Setup joué jusqu'au bout
    static void Download()
    {
        bool lDone = false;
        IEnumerator Run() { yield return DataDownloader.Setup(); lDone = true; }
        CoroutineObject.GetInstance().StartCoroutine(Run());
        Assert.True(Engine.RunUntil(() => lDone, 1000));
    }

    [Fact]
    public void FetchesTodaysFileAndRemovesOldOnes()
    {
        using TempData lData = new TempData("config/terrainData.txt", "#", "json-fr/20000101_data_0.json", "{}", "server/fr.json", "",
            "config/config.json", "{\"languages\":[\"fr\"],\"data_urls_fr\":[\"http://127.0.0.1:8775/fr.json\"]}");
        string lJson = Path.Combine(lData.Root, "StreamingAssets", "json-fr"), lToday = Path.Combine(lJson, DateTime.Now.ToString("yyyyMMdd") + "_data_0.json");
        using ContentServer lServer = new ContentServer(Path.Combine(lData.Root, "StreamingAssets", "server"), 8775);
        // Reloads config.json so that data_urls_fr is read from the temporary file.
        ConfigurationManager.ChangeConfiguration("");
        // The download runs twice, with different content each time: after each run the folder
        // holds only today's file, and that file matches what the server sent.
        foreach (string lContent in new[] { "{\"menu\":[]}", "{\"menu\":[{\"id\":\"a\"}]}" })
        {
            File.WriteAllText(Path.Combine(lServer.DataFolder, "fr.json"), lContent);
            Download();
            Assert.Equal(new[] { lToday }, Directory.GetFiles(lJson));
            Assert.Equal(lContent, File.ReadAllText(lToday));
        }
    }

    // Un fichier en échec : les anciens fichiers de la langue restent, les fichiers suivants et les autres langues s'écrivent.
    [Fact]
    public void AFailedFileKeepsOldOnesAndSparesTheOthers()
    {
        using TempData lData = new TempData("config/terrainData.txt", "#", "json-fr/20000101_data_0.json", "{}", "server/fr.json", "{}", "server/en.json", "{}",
            "config/config.json", "{\"languages\":[\"fr\",\"en\"],\"data_urls_fr\":[\"http://127.0.0.1:8775/absent.json\",\"http://127.0.0.1:8775/fr.json\"],\"data_urls_en\":[\"http://127.0.0.1:8775/en.json\"]}");
        using ContentServer lServer = new ContentServer(Path.Combine(lData.Root, "StreamingAssets", "server"), 8775);
        ConfigurationManager.ChangeConfiguration("");
        Download();
        string[] Files(string pLanguage) => Directory.GetFiles(Path.Combine(lData.Root, "StreamingAssets", "json-" + pLanguage)).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        string lToday = DateTime.Now.ToString("yyyyMMdd");
        // absent.json, at index 0, fails, so the older fr file stays; fr.json, at index 1, is
        // saved as _data_1.
        Assert.Equal(new[] { "20000101_data_0.json", lToday + "_data_1.json" }, Files("fr"));
        // The failure in fr does not keep en from being written.
        Assert.Equal(new[] { lToday + "_data_0.json" }, Files("en"));
    }
}
