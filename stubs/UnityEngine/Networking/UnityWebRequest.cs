// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its handlers: real HTTP through
// HttpClient on a background task (file:// URLs read local files); the game sees the result on its
// frames, isDone reporting the task's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>One request on the wire, shared by UnityWebRequest and WWW.</summary>
    internal sealed class WebCall
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = true })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        bool m_Aborted;
        public long code;
        public string reason;
        public byte[] body;
        public string error;
        public bool networkError;
        public readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Runs on the game's thread at the start of the frame after the call ends.</summary>
        Action m_OnDoneNextFrame;

        public bool done { get { return m_Done; } }

        public static WebCall Start(string url, string method, byte[] data, string contentType, List<KeyValuePair<string, string>> headers, int timeoutSeconds, Action onDoneNextFrame)
        {
            var call = new WebCall { m_OnDoneNextFrame = onDoneNextFrame };
            headers = headers != null ? new List<KeyValuePair<string, string>>(headers) : new List<KeyValuePair<string, string>>();
            if (timeoutSeconds > 0) call.m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            Engine.BeginIO();
            Task.Run(() => call.Run(url, method ?? "GET", data, contentType, headers));
            return call;
        }

        public void Abort()
        {
            if (m_Done) return;
            m_Aborted = true;
            m_Cancel.Cancel();
        }

        async Task Run(string url, string method, byte[] data, string contentType, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    error = "Malformed URL";
                    networkError = true;
                    return;
                }
                if (uri.IsFile)
                {
                    try { body = await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token); code = 200; }
                    catch (IOException) { error = "Cannot connect to destination host"; networkError = true; }
                    catch (UnauthorizedAccessException) { error = "Cannot connect to destination host"; networkError = true; }
                    return;
                }
                var req = new HttpRequestMessage(new HttpMethod(method), uri);
                if (data != null)
                {
                    req.Content = new ByteArrayContent(data);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                {
                    if (req.Headers.TryAddWithoutValidation(h.Key, h.Value) || req.Content == null) continue;
                    req.Content.Headers.Remove(h.Key);
                    req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage resp = await s_Client.SendAsync(req, m_Cancel.Token))
                {
                    code = (long)resp.StatusCode;
                    reason = resp.ReasonPhrase;
                    body = await resp.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                    foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                    if (code >= 400) error = "HTTP/1.1 " + code + " " + reason;
                }
            }
            catch (OperationCanceledException)
            {
                error = m_Aborted ? "Request aborted" : "Request timeout";
                networkError = true;
            }
            catch (HttpRequestException ex)
            {
                bool dns = ex.InnerException is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.TryAgain);
                error = dns ? "Cannot resolve destination host" : "Cannot connect to destination host";
                networkError = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                networkError = true;
            }
            finally
            {
                m_Done = true;
                Engine.EndIO();
                if (m_OnDoneNextFrame != null) Engine.RunNextFrame(m_OnDoneNextFrame);
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPUT = "PUT";

        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        WebCall m_Call;
        bool m_Delivered;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout { get; set; }
        /// <summary>
        /// Stored but never read when the request is sent, so setting it does not change how the
        /// body goes out.
        /// </summary>
        public bool chunkedTransfer { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation(this);
            // A second call returns a new operation for the same request and starts nothing. Unity
            // throws an InvalidOperationException when a request that was already sent is sent
            // again.
            if (m_Call != null) return op;
            m_Call = WebCall.Start(url, method, uploadHandler?.data, uploadHandler?.contentType, m_Headers, timeout, () => { Deliver(); op.Complete(); });
            return op;
        }

        /// <summary>Hands the body to the download handler once the call has ended.</summary>
        bool Deliver()
        {
            if (m_Call == null || !m_Call.done) return false;
            if (!m_Delivered)
            {
                m_Delivered = true;
                if (downloadHandler != null) downloadHandler.Receive(m_Call.body);
            }
            return true;
        }

        public bool isDone { get { return Deliver(); } }
        public string error { get { return isDone ? m_Call.error : null; } }
        public long responseCode { get { return isDone ? m_Call.code : 0; } }
        public Result result
        {
            get
            {
                if (!isDone) return Result.InProgress;
                if (m_Call.networkError) return Result.ConnectionError;
                return m_Call.code >= 400 ? Result.ProtocolError : Result.Success;
            }
        }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        /// <summary>
        /// Goes straight from 0 to 1 when the call ends. Unity reports fractional values while the
        /// body arrives.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public void Abort() { m_Call?.Abort(); }
        public void Dispose()
        {
            Abort();
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone { get { return webRequest.isDone; } internal set { } }
        public override float progress { get { return webRequest.isDone ? 1f : 0f; } internal set { } }
    }

    public abstract class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        internal void Receive(byte[] data) { m_Data = data ?? new byte[0]; isDone = true; }
        public bool isDone { get; private set; }
        public byte[] data { get { return m_Data; } }
        /// <summary>
        /// Always decodes as UTF-8, dropping a leading byte-order mark. Unity picks the text
        /// encoding from the charset in the response's Content-Type header and only falls back to
        /// UTF-8 when none is given.
        /// </summary>
        public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data).TrimStart('\uFEFF'); } }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
