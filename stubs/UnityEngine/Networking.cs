// Stand-in for UnityEngine.Networking.UnityWebRequest: the request is sent with HttpClient when
// SendWebRequest() is called, and the operation it returns is already finished.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        public readonly byte[] data;
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { isDone = true; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET";
        /// <summary>
        /// Each request times out after 10 seconds and then reports a connection error, unlike
        /// Unity, whose request timeout defaults to 0, meaning no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        /// <summary>
        /// Only the Content-Type header is ever used, and only when there is an upload body; all
        /// other headers set here are never sent, unlike Unity, which sends every request header.
        /// </summary>
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data);
                if (headers.TryGetValue("Content-Type", out string type)) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
            }
            try
            {
                using HttpResponseMessage response = client.Send(request);
                responseCode = (long)response.StatusCode;
                string body = response.Content.ReadAsStringAsync().Result;
                if (downloadHandler != null) downloadHandler.text = body;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host (" + e.Message + ")";
            }
            return new UnityWebRequestAsyncOperation();
        }

        /// <summary>
        /// Does nothing in this stub, while Unity's Dispose releases the request and its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
