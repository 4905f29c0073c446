// Stand-in for the Unity engine (UnityEngine.Networking): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // Real requests: http(s) through HttpClient, anything else read as a file path or file:// URL,
    // on a worker thread. State is published with isDone last, so a poller that sees isDone sees
    // the rest.
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity also defines DataProcessingError, for data that arrives but fails in its download
        /// handler. It does not exist here, so a handler that throws ends the request as
        /// ConnectionError.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private int finished;
        private volatile bool done;
        private volatile float progress;
        private volatile Result state = Result.InProgress;
        private string errorText;
        private long code;
        private UnityWebRequestAsyncOperation operation;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public bool isDone
        {
            get { return done; }
        }

        public Result result
        {
            get { return state; }
        }

        public bool isNetworkError
        {
            get { return state == Result.ConnectionError; }
        }

        public bool isHttpError
        {
            get { return state == Result.ProtocolError; }
        }

        public string error
        {
            get { return errorText; }
        }

        public long responseCode
        {
            get { return code; }
        }

        // Received bytes over Content-Length (0 while the length is unknown), 1 when done.
        public float downloadProgress
        {
            get { return progress; }
        }

        /// <summary>
        /// Unity throws InvalidOperationException when a request is sent a second time. Here
        /// nothing stops a second call, which starts another worker on the same request.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var handler = downloadHandler;
            var token = cancel.Token;
            operation = new UnityWebRequestAsyncOperation(this);
            Task.Run(() => Run(handler, token));
            return operation;
        }

        // Ends the request at once as a ConnectionError "Request aborted".
        public void Abort()
        {
            if (Finish(Result.ConnectionError, "Request aborted"))
            {
                cancel.Cancel();
            }
        }

        /// <summary>
        /// Unity also disposes the upload handler by default (disposeUploadHandlerOnDispose). This
        /// stub disposes only the download handler.
        /// </summary>
        public void Dispose()
        {
            Abort();
            if (downloadHandler != null)
            {
                downloadHandler.Dispose();
            }
        }

        private async Task Run(DownloadHandler handler, CancellationToken token)
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                    url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (var request = Build())
                    using (var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        code = (long)response.StatusCode;
                        using (var body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            await Copy(body, response.Content.Headers.ContentLength, handler, token).ConfigureAwait(false);
                        }
                        if (code >= 400)
                        {
                            Finish(Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase);
                            return;
                        }
                    }
                }
                else
                {
                    using (var file = File.OpenRead(LocalUrl.ToPath(url)))
                    {
                        await Copy(file, file.Length, handler, token).ConfigureAwait(false);
                    }
                }
                progress = 1f;
                Finish(Result.Success, null);
            }
            catch (Exception)
            {
                Finish(Result.ConnectionError, "Cannot connect to destination host");
            }
        }

        // Content-* headers go on the body (uploadHandler.data); the rest on the request.
        private HttpRequestMessage Build()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null && uploadHandler.data != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data);
                string type;
                headers.TryGetValue("Content-Type", out type);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", type ?? uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (var header in headers)
            {
                if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    if (request.Content != null && !header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return request;
        }

        private async Task Copy(Stream from, long? total, DownloadHandler handler, CancellationToken token)
        {
            var buffer = new byte[64 * 1024];
            long received = 0;
            try
            {
                if (handler != null)
                {
                    handler.Begin();
                }
                int n;
                while ((n = await from.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                {
                    token.ThrowIfCancellationRequested();
                    if (handler != null)
                    {
                        handler.Receive(buffer, n);
                    }
                    received += n;
                    if (total.HasValue && total.Value > 0)
                    {
                        progress = (float)Math.Min(1.0, (double)received / total.Value);
                    }
                }
            }
            finally
            {
                if (handler != null)
                {
                    handler.Complete();
                }
            }
        }

        // The first call wins: a late worker result does not overwrite an abort.
        private bool Finish(Result outcome, string message)
        {
            if (Interlocked.Exchange(ref finished, 1) != 0)
            {
                return false;
            }
            errorText = message;
            state = outcome;
            done = true;
            if (operation != null)
            {
                // Raises the operation's completed event on the loop thread.
                Host.Post(operation.Complete);
            }
            return true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone
        {
            get { return webRequest.isDone; }
        }
    }
}
