// Base of the local replacements for the kiosk's web services: an HttpListener on 127.0.0.1 answering each request with Serve.
using System;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

public abstract class LocalServer : IDisposable
{
    readonly HttpListener mListener = new HttpListener();

    public int Port { get; }

    protected LocalServer(int pPort) => Port = pPort;

    // Appelé par la classe dérivée à la fin de son constructeur, une fois ses données prêtes.
    protected void Start()
    {
        mListener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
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
            try { Serve(lContext); }
            catch (Exception e) { Console.Error.WriteLine(GetType().Name + ": " + e); lContext.Response.StatusCode = 500; }
            lContext.Response.Close();
        }
    }

    protected abstract void Serve(HttpListenerContext pContext);

    // Réponse JSON
    protected static void Reply(HttpListenerContext pContext, int pStatus, object pBody)
    {
        byte[] lBody = JsonSerializer.SerializeToUtf8Bytes(pBody);
        pContext.Response.StatusCode = pStatus;
        pContext.Response.ContentType = "application/json; charset=utf-8";
        pContext.Response.OutputStream.Write(lBody, 0, lBody.Length);
    }

    // Nombre des fichiers de données (point décimal)
    protected static double Number(string pText) => double.Parse(pText, System.Globalization.CultureInfo.InvariantCulture);

    public void Dispose() => mListener.Close();
}
