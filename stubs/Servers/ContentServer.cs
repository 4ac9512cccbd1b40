// Stand-in for the kiosk's content server (the back office publishing the daily content JSON and its media):
// serves the files of its data folder over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;

public class ContentServer : LocalServer
{
    public string DataFolder { get; }

    public ContentServer(string pDataFolder, int pPort) : base(pPort)
    {
        DataFolder = Path.GetFullPath(pDataFolder);
        Start();
    }

    protected override void Serve(HttpListenerContext pContext)
    {
        string lPath = Path.GetFullPath(Path.Combine(DataFolder, Uri.UnescapeDataString(pContext.Request.Url.AbsolutePath).TrimStart('/')));
        if (lPath.StartsWith(DataFolder + Path.DirectorySeparatorChar) && File.Exists(lPath))
        {
            byte[] lBody = File.ReadAllBytes(lPath);
            pContext.Response.ContentType = lPath.EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream";
            pContext.Response.OutputStream.Write(lBody, 0, lBody.Length);
        }
        else
        {
            pContext.Response.StatusCode = 404;
        }
    }

    public static string DefaultDataFolder([CallerFilePath] string pSource = "") => Path.Combine(Path.GetDirectoryName(pSource), "..", "..", "src", "Assets", "StreamingAssets", "samples");
}
