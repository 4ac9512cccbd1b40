// Stand-in for the kiosk's content server (the back office publishing the daily content JSON and its media):
// serves the files of its data folder over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

public class ContentServer : IDisposable
{
    readonly HttpListener mListener = new HttpListener();

    public string DataFolder { get; }
    public int Port { get; }

    public ContentServer(string pDataFolder, int pPort)
    {
        DataFolder = Path.GetFullPath(pDataFolder);
        Port = pPort;
        mListener.Prefixes.Add("http://127.0.0.1:" + pPort + "/");
        mListener.Start();
        Task.Run(Loop);
    }

    async Task Loop()
    {
        while (mListener.IsListening)
        {
            HttpListenerContext lContext;
            try { lContext = await mListener.GetContextAsync(); }
            catch (Exception) { return; }
            Serve(lContext);
        }
    }

    void Serve(HttpListenerContext pContext)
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
        pContext.Response.Close();
    }

    public void Dispose() => mListener.Close();

    public static string DefaultDataFolder([CallerFilePath] string pSource = "") => Path.Combine(Path.GetDirectoryName(pSource), "..", "..", "src", "Assets", "StreamingAssets", "samples");

    static void Main(string[] pArgs)
    {
        int lPort = pArgs.Length > 0 ? int.Parse(pArgs[0]) : 8765;
        using ContentServer lServer = new ContentServer(pArgs.Length > 1 ? pArgs[1] : DefaultDataFolder(), lPort);
        Console.WriteLine("Content server: http://127.0.0.1:" + lPort + "/ serving " + lServer.DataFolder);
        Thread.Sleep(Timeout.Infinite);
    }
}
