// Requêtes HTTP de la bibliothèque (WebRequestUtils.SendRequest), servies par le serveur de contenu local.
using System.IO;
using UnityEngine;
using Xunit;

public class WebRequestUtilsTest
{
    [Fact]
    public void GetsASampleAndReportsAMissingFile()
    {
        // The engine state is reset so that errors and coroutines from earlier tests do not leak
        // in. The content server is disposed when the method ends.
        Engine.Reset();
        string lSamples = Path.Combine(Application.streamingAssetsPath, "samples");
        using ContentServer lServer = new ContentServer(lSamples, 8776);
        foreach ((string lFile, bool lExpectedError) in new[] { ("Jalrobex/fr.json", false), ("Jalrobex/absent.json", true) })
        {
            bool? lError = null;
            string lText = null;
            // The callback gets the error flag and the response text. The loop waits until the
            // flag is set, for at most 100 frames.
            CoroutineObject.GetInstance().StartCoroutine(WebRequestUtils.SendRequest("http://127.0.0.1:8776/" + lFile, "GET", "", (e, t) => { lError = e; lText = t; }));
            Assert.True(Engine.RunUntil(() => lError != null, 100));
            Assert.Equal(lExpectedError, lError);
            // The body is compared only for the file that exists, where it must match the sample
            // byte for byte as text.
            if (!lExpectedError)
                Assert.Equal(File.ReadAllText(Path.Combine(lSamples, lFile)), lText);
        }
    }
}
