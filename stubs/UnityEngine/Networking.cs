// Stand-in for the Unity engine: UnityEngine.Networking on HttpClient, which honours http_proxy.
// A request runs off the main thread; the coroutine that waits on it goes on in the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        static readonly Lazy<HttpClient> client = new Lazy<HttpClient>(() => new HttpClient());

        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        HttpContent body;
        long contentLength = -1;
        long received;

        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public ulong downloadedBytes => (ulong)received;
        public float downloadProgress => isDone ? 1 : contentLength > 0 ? (float)received / contentLength : 0;

        public UnityWebRequest(string url, string method = kHttpVerbGET) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST")
        {
            body = new FormUrlEncodedContent(formData?.fields ?? new List<KeyValuePair<string, string>>()),
            downloadHandler = new DownloadHandlerBuffer()
        };

        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, "PUT")
        {
            body = new ByteArrayContent(bodyData ?? new byte[0]),
            downloadHandler = new DownloadHandlerBuffer()
        };

        /// <summary>Nothing native to release here: the body is read whole and the handler closes its file.</summary>
        public void Dispose() { }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), url) { Content = body };
                    foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using var response = await client.Value.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                    int status = (int)response.StatusCode;
                    if (status >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + status + " " + response.ReasonPhrase;
                    }
                    contentLength = response.Content.Headers.ContentLength ?? -1;
                    using var stream = await response.Content.ReadAsStreamAsync();
                    var buffer = new byte[16384];
                    int n;
                    while ((n = await stream.ReadAsync(buffer)) > 0)
                    {
                        downloadHandler?.ReceiveData(buffer, n);
                        received += n;
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
                downloadHandler?.Complete();
                isDone = operation.isDone = true;
            });
            return operation;
        }
    }

    public class DownloadHandler
    {
        readonly MemoryStream data = new MemoryStream();
        protected byte[] bytes => data.ToArray();
        public string text => Encoding.UTF8.GetString(bytes);
        internal virtual void ReceiveData(byte[] buffer, int length) => data.Write(buffer, 0, length);
        internal virtual void Complete() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Writes the body to the file as it arrives.</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        readonly FileStream file;
        public DownloadHandlerFile(string path) { file = File.Create(path); }
        internal override void ReceiveData(byte[] buffer, int length) => file.Write(buffer, 0, length);
        internal override void Complete() => file.Dispose();
    }

    /// <summary>The texture's width and height come from the PNG header (IHDR, big-endian).</summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable flag is ignored here; in Unity it decides whether the texture's pixel data
        /// stays readable from scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture
        {
            get
            {
                var png = bytes;
                // Only the size is read, from fixed offsets of a PNG header, and no pixels are
                // decoded; Unity's handler decodes the whole PNG or JPG image.
                return new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
            }
        }

        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }
}
