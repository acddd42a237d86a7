// Stand-in for Unity's UnityEngine (UnityWebRequest and WWW): only what the project's scripts use; no engine behind it.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    internal sealed class Download
    {
        public long responseCode;
        public byte[] data = Array.Empty<byte>();
        public string charset;
        public string networkError;
        public string status;

        public static async Task<Download> Run(string url, int timeoutSeconds, CancellationToken cancel)
        {
            var d = new Download();
            try
            {
                Uri uri = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u : new Uri("http://" + url);
                if (uri.IsFile)
                {
                    d.data = await File.ReadAllBytesAsync(uri.LocalPath, cancel);
                    d.responseCode = 200;
                    return d;
                }
                using var client = new HttpClient();
                if (timeoutSeconds > 0)
                {
                    client.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
                }
                using HttpResponseMessage response = await client.GetAsync(uri, cancel);
                d.status = (int)response.StatusCode + " " + response.ReasonPhrase;
                d.charset = response.Content.Headers.ContentType?.CharSet;
                d.data = await response.Content.ReadAsByteArrayAsync(cancel);
                d.responseCode = (long)response.StatusCode;
            }
            catch (Exception e)
            {
                d.networkError = e switch
                {
                    OperationCanceledException => cancel.IsCancellationRequested ? "Request aborted" : "Request timeout",
                    HttpRequestException { HttpRequestError: HttpRequestError.NameResolutionError } => "Cannot resolve destination host",
                    HttpRequestException { HttpRequestError: HttpRequestError.SecureConnectionError } => "Unable to complete SSL connection",
                    HttpRequestException { HttpRequestError: HttpRequestError.ConnectionError or HttpRequestError.ProxyTunnelError }
                        or IOException or UnauthorizedAccessException => "Cannot connect to destination host",
                    UriFormatException => "Malformed URL",
                    _ => e.Message
                };
                d.responseCode = 0;
                d.data = Array.Empty<byte>();
            }
            return d;
        }

        public static string Decode(byte[] data, string charset)
        {
            Encoding encoding = Encoding.UTF8;
            try
            {
                encoding = string.IsNullOrEmpty(charset) ? encoding : Encoding.GetEncoding(charset.Trim('"'));
            }
            catch (ArgumentException)
            {
            }
            return new StreamReader(new MemoryStream(data ?? Array.Empty<byte>()), encoding, true).ReadToEnd();
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        internal string charset;

        public bool isDone { get; internal set; }
        public byte[] data => bytes;
        public string text => bytes == null ? null : Download.Decode(bytes, charset);

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isError => isNetworkError;
        public bool isDone => operation != null && operation.isDone;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public AsyncOperation Send() => SendWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be altered");
            }
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            string target = url;
            int seconds = timeout;
            // The result fields are filled on a thread-pool task whenever the transfer ends, not
            // on the main thread between frames as in Unity.
            Task.Run(async () =>
            {
                Download d = await Download.Run(target, seconds, cancel.Token);
                responseCode = d.responseCode;
                isNetworkError = d.networkError != null;
                error = d.networkError ?? (d.responseCode >= 400 ? "HTTP/1.1 " + d.status : null);
                if (downloadHandler != null)
                {
                    downloadHandler.bytes = d.data;
                    downloadHandler.charset = d.charset;
                    downloadHandler.isDone = true;
                }
                operation.isDone = true;
            });
            return operation;
        }

        public void Abort() => cancel.Cancel();
        /// <summary>
        /// Only cancels the transfer; Unity's Dispose also disposes the attached download handler
        /// by default.
        /// </summary>
        public void Dispose() => cancel.Cancel();
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile Download result;

        public WWW(string url)
        {
            this.url = url;
            // Finishes on a thread-pool task, so isDone can turn true mid-frame, unlike Unity.
            Task.Run(async () => result = await Download.Run(url, 0, cancel.Token));
        }

        public string url { get; }
        public bool isDone => result != null;
        public override bool keepWaiting => result == null;
        public byte[] bytes => result?.data ?? Array.Empty<byte>();
        public string text => result == null ? "" : Download.Decode(result.data, result.charset);
        public string error => result == null ? null : result.networkError ?? (result.responseCode >= 400 ? result.status : null);

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void Dispose() => cancel.Cancel();
    }
}
