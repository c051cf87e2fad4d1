// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking): real HTTP through HttpClient, answers delivered on the loop thread
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes is null ? null : Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }

    public partial class DownloadHandlerBuffer : DownloadHandler { }

    public partial class DownloadHandlerAudioClip : DownloadHandler
    {
        internal readonly string url;
        AudioClip clip;
        /// <summary>
        /// audioType is ignored here, so the bytes are handed to AudioClip.FromBytes whatever their
        /// format; Unity uses the type to choose the decoder.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { this.url = url; }
        public AudioClip audioClip => bytes is null ? null : clip ??= AudioClip.FromBytes(bytes, Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath));
        public static AudioClip GetContent(UnityWebRequest www) =>
            www.downloadHandler is DownloadHandlerAudioClip h ? h.audioClip : AudioClip.FromBytes(www.downloadHandler?.data, "");
    }

    public partial class UploadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        /// <summary>
        /// A handler added after the operation has finished is never called in this stub; Unity
        /// calls such a handler right away.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { done = true; completed?.Invoke(this); }
    }

    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }
        public const string kHttpVerbGET = "GET";
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        UnityWebRequestAsyncOperation op;
        volatile float progress;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public bool isHttpError => result == Result.ProtocolError;
        public bool isNetworkError => result == Result.ConnectionError;
        public float downloadProgress => isDone ? 1f : progress;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send returns the existing operation here, whereas Unity does not let the
            // same request be sent twice.
            if (op is not null) return op;
            op = new UnityWebRequestAsyncOperation();
            Task.Run(Send);
            return op;
        }

        async Task Send()
        {
            long code = 0;
            byte[] body = null;
            string err = null;
            var res = Result.Success;
            try
            {
                if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                if (new Uri(url).IsFile) { body = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cts.Token); code = 200; }
                else {
                using var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler?.bytes is not null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.bytes);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                {
                    if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && req.Content is not null)
                    { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                    else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                code = (long)resp.StatusCode;
                long total = resp.Content.Headers.ContentLength ?? -1;
                var ms = new MemoryStream();
                using (var s = await resp.Content.ReadAsStreamAsync(cts.Token))
                {
                    var buf = new byte[81920];
                    int n;
                    while ((n = await s.ReadAsync(buf, 0, buf.Length, cts.Token)) > 0)
                    {
                        ms.Write(buf, 0, n);
                        if (total > 0) progress = Math.Min(0.99f, (float)ms.Length / total);
                    }
                }
                body = ms.ToArray();
                if (code >= 400) { res = Result.ProtocolError; err = $"HTTP/1.1 {code} {resp.ReasonPhrase}"; }
                }
            }
            catch (IOException e) { res = Result.ConnectionError; err = e.Message; }
            catch (OperationCanceledException) { res = Result.ConnectionError; err = cts.IsCancellationRequested && timeout > 0 && !aborted ? "Request timeout" : "Request aborted"; }
            catch (HttpRequestException) { res = Result.ConnectionError; err = "Cannot connect to destination host"; }
            catch (Exception e) { res = Result.ConnectionError; err = e.Message; }
            Engine.Post(() =>
            {
                if (downloadHandler is not null) downloadHandler.bytes = body ?? new byte[0];
                result = res;
                error = err;
                isDone = true;
                op.Complete();
            });
        }

        bool aborted;
        public void Abort() { aborted = true; cts.Cancel(); }
        /// <summary>
        /// Dispose here only aborts a request that is still running and leaves both handlers alone,
        /// while Unity also frees the request and by default disposes its handlers.
        /// </summary>
        public void Dispose() { if (!isDone) Abort(); }
    }

    public static partial class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}
