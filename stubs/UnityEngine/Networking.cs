// Stand-in for the Unity engine: web requests sent as real HTTP, off the main thread; the
// coroutine that waits on Send() resumes in the frame loop once the answer is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private readonly string url;
        private readonly string method;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UploadHandlerRaw uploadHandler { get; set; }

        public DownloadHandlerBuffer downloadHandler { get; set; }

        public bool isNetworkError { get; private set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        /// <summary>
        /// Lets go of the handlers and their buffers; the request is not used after this.
        /// </summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public AsyncOperation Send()
        {
            AsyncOperation operation = new AsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null)
                    {
                        request.Content = new ByteArrayContent(uploadHandler.data);
                    }
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        // Content-Type belongs to the body; a request without one has none to type.
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    HttpResponseMessage response = await client.SendAsync(request);
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null)
                    {
                        downloadHandler.text = await response.Content.ReadAsStringAsync();
                    }
                }
                catch (HttpRequestException e)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
                finally
                {
                    operation.isDone = true;
                }
            });
            return operation;
        }
    }

    public class UploadHandlerRaw
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }

        public byte[] data { get; private set; }
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; }
    }
}
