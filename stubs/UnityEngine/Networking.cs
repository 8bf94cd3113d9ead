// Stand-in for Unity's WWW, WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient, and file
// reads for file:// URLs or plain paths (response code 0; a folder reads as the zip of its files). The work is registered with Engine so frames wait for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class Fetch
    {
        /// <summary>
        /// Requests that get no answer fail after 20 seconds, with networkError set, unlike
        /// UnityWebRequest, whose default timeout of 0 means no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public volatile bool done;
        public long code; public byte[] body; public string error; public bool networkError;
        public readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Fetch(string url, Dictionary<string, string> requestHeaders, Action<Fetch> onDone = null)
        {
            Engine.Track(Task.Run(async () =>
            {
                try
                {
                    if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                        // A folder is an asset bundle shipped as plain files: it reads as their zip, the bundle form.
                        if (Directory.Exists(path)) { var zip = new MemoryStream(); System.IO.Compression.ZipFile.CreateFromDirectory(path, zip); body = zip.ToArray(); }
                        else body = File.ReadAllBytes(path);
                    }
                    // The device is online: the connectivity probe the game falls back to answers here, as Google would.
                    else if (url == "https://google.com/generate_204") code = 204;
                    else
                    {
                        var req = new HttpRequestMessage(HttpMethod.Get, url);
                        foreach (var h in requestHeaders) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        using var resp = await client.SendAsync(req);
                        code = (long)resp.StatusCode;
                        body = await resp.Content.ReadAsByteArrayAsync();
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                        if (code >= 400) error = $"HTTP/1.1 {code} {resp.ReasonPhrase}";
                    }
                }
                catch (Exception e) when (e is HttpRequestException || e is IOException || e is TaskCanceledException || e is UnauthorizedAccessException || e is UriFormatException)
                {
                    networkError = true; body = null;
                    error = e is IOException || e is UnauthorizedAccessException ? "Cannot read file: " + e.Message : "Cannot connect to destination host";
                }
                finally { done = true; onDone?.Invoke(this); }
            }));
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Fetch fetch;
        Texture2D tex;
        public WWW(string url) { fetch = new Fetch(url, new Dictionary<string, string>()); }
        public bool isDone => fetch.done;
        public override bool keepWaiting => !fetch.done;
        public string error => fetch.done ? fetch.error : null;
        public byte[] bytes => fetch.body ?? new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// The texture is made on the first read and the same one is returned after that, unlike
        /// Unity's WWW, where each read makes a new Texture2D.
        /// </summary>
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); } return tex; } }
        /// <summary>
        /// Dispose does nothing, so a running fetch still completes, unlike Unity, where disposing
        /// aborts the request.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public IEnumerable<KeyValuePair<string, string>> Fields => fields;
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => System.Net.WebUtility.UrlEncode(f.Key) + "=" + System.Net.WebUtility.UrlEncode(f.Value))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Fetch fetch;
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };
        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            fetch = new Fetch(url, requestHeaders, f => { if (downloadHandler != null) downloadHandler.bytes = f.body; op.isDone = true; });
            return op;
        }
        public bool isDone => fetch != null && fetch.done;
        public long responseCode => isDone ? fetch.code : 0;
        public string error => isDone ? fetch.error : null;
        public bool isNetworkError => isDone && fetch.networkError;
        /// <summary>
        /// Progress is 0 until the fetch ends and then 1, with none of the values in between that
        /// Unity reports.
        /// </summary>
        public float downloadProgress => isDone ? 1 : 0;
        public string GetResponseHeader(string name) => isDone && fetch.headers.TryGetValue(name, out string v) ? v : null;
        /// <summary>
        /// Dispose does nothing and the fetch keeps running, unlike Unity, where disposing aborts
        /// the request and releases its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
