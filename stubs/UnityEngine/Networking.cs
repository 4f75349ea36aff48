// Stand-in for Unity's engine (UnityEngine): UnityWebRequest and WWW over real HTTP, done synchronously (5 s timeout).
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    static class Http
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        // Returns the body, or null with an error message.
        internal static string Get(string url, Dictionary<string, string> headers, out string error)
        {
            error = null;
            try
            {
                using var req = new HttpRequestMessage(HttpMethod.Get, url);
                if (headers != null) foreach (var h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                // Blocks the calling thread until the reply comes or the 5 s timeout passes, where
                // Unity runs requests in the background.
                using var resp = client.Send(req);
                if (!resp.IsSuccessStatusCode) error = $"HTTP/1.1 {(int)resp.StatusCode} {resp.ReasonPhrase}";
                return resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
                return null;
            }
        }
    }

    public class WWW
    {
        public string text { get; } = "";
        public string error { get; }
        public bool isDone => true;
        public Texture2D texture { get; }

        public WWW(string url)
        {
            text = Http.Get(url, null, out var err) ?? "";
            error = err;
            // The texture is always a blank 8 by 8 image, and LoadImageIntoTexture does nothing,
            // whereas Unity decodes the downloaded image.
            texture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
        }
        public void LoadImageIntoTexture(Texture2D tex) { }
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequest
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url { get; set; }
        public bool isDone { get; private set; }
        public bool isError { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        // Performs the request before returning, so the operation is already done.
        public AsyncOperation Send()
        {
            var body = Http.Get(url, headers, out var err);
            isError = body == null;
            error = isError ? err : null;
            downloadHandler.text = body ?? "";
            isDone = true;
            return new AsyncOperation { isDone = true };
        }
    }
}

namespace UnityEngine.Experimental.Networking
{
    public class UnityWebRequest : UnityEngine.Networking.UnityWebRequest
    {
        public UnityWebRequest(string url) : base(url) { }
        public static new UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
    }
}
