// Stand-in for UnityEngine.Networking: UnityWebRequest and its handlers over real HTTP
// (HttpClient). A request completes in a later frame of UnityStub.Host, never inside
// SendWebRequest; status code, headers, bytes and text as received. A file: URL reads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityStub;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";
        public const string kHttpVerbHEAD = "HEAD";

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation operation;
        long received, expected = -1;

        public string url { get; set; }
        public Uri uri { get => url == null ? null : new Uri(url); set => url = value?.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        /// <summary>
        /// Ignored in this stub: the shared HttpClient follows redirects by its own limit, while
        /// Unity stops after this many redirects.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        /// <summary>
        /// This and useHttpContinue are never read here, so they change nothing about what is sent.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>Reaches 1 only once the request is done (the bytes may all be in a frame earlier).</summary>
        public float downloadProgress => isDone ? 1f : expected > 0 ? Math.Min(0.99f, (float)Volatile.Read(ref received) / expected) : (received > 0 ? 0.5f : -1f);
        /// <summary>
        /// Stays 0 until the request is done and then jumps to 1, unlike Unity, which reports real
        /// upload progress.
        /// </summary>
        public float uploadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes => (ulong)Volatile.Read(ref received);
        public ulong uploadedBytes => (ulong)(uploadHandler?.data?.Length ?? 0);

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }
        public UnityWebRequest(Uri uri) : this(uri.ToString()) { }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        /// <summary>As in Unity, a string body is sent URL-encoded as a form.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
            {
                r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData))) { contentType = "application/x-www-form-urlencoded" };
            }
            return r;
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                r.uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.contentType };
                foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            }
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        }
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var form = new WWWForm();
            foreach (var s in multipartFormSections) form.AddBinaryData(s.sectionName, s.sectionData, s.fileName, s.contentType);
            return Post(uri, form);
        }
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        /// <summary>Starts the request; it completes in a later frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send hands back the first operation in this stub, unlike Unity, which
            // throws because the request was already sent.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Interlocked.Increment(ref Host.pendingRequests);
            Task.Run(RunAsync);
            return operation;
        }
        [Obsolete] public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            // An abort ends in Finish as ConnectionError with the error "Request timeout", whereas
            // Unity reports "Request aborted".
            cancel.Cancel();
        }
        readonly CancellationTokenSource cancel = new CancellationTokenSource();

        async Task RunAsync()
        {
            byte[] body = null;
            Exception failure = null;
            long code = 0;
            var headers = new Dictionary<string, string>();
            try
            {
                if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    body = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
                    Interlocked.Add(ref received, body.Length);
                    Interlocked.Decrement(ref Host.pendingRequests);
                    Host.Post(() => Finish(200, headers, body, null));
                    return;
                }
                using var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    var type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in requestHeaders)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token);
                if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                code = (long)response.StatusCode;
                foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                expected = response.Content.Headers.ContentLength ?? -1;
                using var stream = await response.Content.ReadAsStreamAsync(cts.Token);
                using var buffer = new MemoryStream();
                var chunk = new byte[16384];
                int n;
                while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cts.Token)) > 0)
                {
                    buffer.Write(chunk, 0, n);
                    Interlocked.Add(ref received, n);
                }
                body = buffer.ToArray();
            }
            catch (Exception e)
            {
                failure = e;
            }
            Interlocked.Decrement(ref Host.pendingRequests);
            Host.Post(() => Finish(code, headers, body, failure));
        }

        void Finish(long code, Dictionary<string, string> headers, byte[] body, Exception failure)
        {
            responseCode = code;
            responseHeaders = headers;
            if (failure != null)
            {
                result = Result.ConnectionError;
                error = failure is TaskCanceledException || failure is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            else
            {
                downloadHandler?.Receive(body);
                result = code >= 400 ? Result.ProtocolError : Result.Success;
                // Unity's message also carries the reason phrase, as in "HTTP/1.1 404 Not Found";
                // this stub gives only the code.
                if (code >= 400) error = "HTTP/1.1 " + code;
            }
            isDone = true;
            operation.Complete();
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, which frees the request and disposes its handlers when
        /// disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose are set.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress => webRequest.downloadProgress < 0 ? 0 : webRequest.downloadProgress;
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public float progress => 1f;
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UploadHandlerFile : UploadHandler
    {
        public UploadHandlerFile(string filePath) { data = File.ReadAllBytes(filePath); }
    }

    public abstract class DownloadHandler : IDisposable
    {
        protected byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        public bool isDone { get; private set; }
        public string error { get; protected set; }
        internal virtual void Receive(byte[] body) { bytes = body; isDone = true; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    /// <summary>Writes what arrives to a file.</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        /// <summary>
        /// Never read in this stub, so an aborted download leaves the file as it is.
        /// </summary>
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) { this.path = path; }
        /// <summary>
        /// The append argument is ignored: Receive always overwrites the file, where Unity appends
        /// to it.
        /// </summary>
        public DownloadHandlerFile(string path, bool append) { this.path = path; }
        internal override void Receive(byte[] body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, body ?? new byte[0]);
            base.Receive(body);
        }
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }
}

namespace UnityEngine
{
    /// <summary>A form sent as multipart/form-data (or urlencoded when it holds only fields).</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string type)> parts = new List<(string, byte[], string, string)>();
        readonly string boundary = "----stand-in-" + Guid.NewGuid().ToString("N");
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
            => parts.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        bool Multipart => parts.Any(p => p.file != null);
        internal string contentType => Multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded";
        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", parts.Select(p => Uri.EscapeDataString(p.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(p.data)))));
                var ms = new MemoryStream();
                void WriteText(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var p in parts)
                {
                    WriteText("--" + boundary + "\r\n");
                    WriteText("Content-Disposition: form-data; name=\"" + p.name + "\"" + (p.file != null ? "; filename=\"" + p.file + "\"" : "") + "\r\n");
                    if (p.type != null) WriteText("Content-Type: " + p.type + "\r\n");
                    WriteText("\r\n");
                    ms.Write(p.data, 0, p.data.Length);
                    WriteText("\r\n");
                }
                WriteText("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
