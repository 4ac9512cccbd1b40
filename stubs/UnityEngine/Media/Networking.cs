// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest and its handlers): real HTTP with HttpClient, file reads for file:// and paths (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        internal virtual void Receive(byte[] body) => bytes = body; // runs on the request's worker thread
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        /// <summary>
        /// The whole body is written to the file in one go once the response has arrived, whereas
        /// Unity's DownloadHandlerFile writes to disk as the data comes in.
        /// </summary>
        internal override void Receive(byte[] body) => File.WriteAllBytes(path, body);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        bool decoded;

        // Decoded on first use (on the main thread); null when the body is not a PNG/JPG image.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.error != null) throw new InvalidOperationException(www.error);
            var h = (DownloadHandlerTexture)www.downloadHandler;
            if (!h.decoded)
            {
                h.decoded = true;
                var t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                if (h.bytes != null && t.LoadImage(h.bytes)) h.tex = t;
            }
            return h.tex;
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] data;
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url) : this(url, "GET") { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        // As Unity: UTF-8 bytes, space as '+', controls, non-ASCII and reserved characters as lower-case %xx.
        public static string EscapeURL(string s)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
                if (b == ' ') sb.Append('+');
                else if (b < 32 || b > 126 || "@&;:<>=?\"'/\\!#%+$,{}|^[]`".IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            return sb.ToString();
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    byte[] body = LocalPath(url) is string path ? File.ReadAllBytes(path) : await Http();
                    downloadHandler?.Receive(body);
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    responseCode = 0;
                    error = e is OperationCanceledException ? "Request timeout"
                        : e is HttpRequestException h && h.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
                        : "Cannot connect to destination host";
                }
                op.Complete();
            });
            Engine.Track(op);
            return op;
        }

        async Task<byte[]> Http()
        {
            using var req = new HttpRequestMessage(new HttpMethod(method), url.Contains("://") ? url : "http://" + url);
            if (uploadHandler != null)
            {
                req.Content = new ByteArrayContent(uploadHandler.data);
                req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
            }
            foreach (var kv in headers)
                if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
                {
                    req.Content.Headers.Remove(kv.Key);
                    req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                }
            using var cts = new CancellationTokenSource(timeout > 0 && timeout < int.MaxValue / 1000 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan);
            using var resp = await client.SendAsync(req, cts.Token);
            var body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
            responseCode = (long)resp.StatusCode;
            if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
            return body;
        }

        // The file a file:// url or a path names (rooted or existing); null for other urls.
        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return "/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
            return !url.Contains("://") && (Path.IsPathRooted(url) || File.Exists(url)) ? url : null;
        }

        /// <summary>
        /// Does nothing here: a request in flight keeps running and its handlers are not disposed,
        /// whereas Unity's Dispose aborts the request and disposes its handlers by default.
        /// </summary>
        public void Dispose() { }
    }
}
