// Stand-in of the Unity engine: UnityEngine.Networking.UnityWebRequest (real: reads file:// URLs and plain paths, sends
// http(s) to 127.0.0.1 through HttpClient without blocking the frame loop; a failure fills error).
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        private readonly string method;
        private byte[] body;
        private string contentType;
        private WebTransfer transfer;
        private AsyncOperation operation;

        private UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandler(request.ReceivedBytes);
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.body = formData == null ? new byte[0] : formData.data;
            request.contentType = formData == null ? null : formData.contentType;
            request.downloadHandler = new DownloadHandler(request.ReceivedBytes);
            return request;
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, "HEAD");
        }

        /// <summary>Seconds before the request fails with a timeout; 0 waits for ever.</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; private set; }

        /// <summary>Null while running and on success; the reason once the request failed.</summary>
        public string error
        {
            get { return transfer != null && transfer.isDone ? transfer.result.error : null; }
        }

        public AsyncOperation Send()
        {
            if (transfer == null)
            {
                transfer = WebTransfer.Start(url, method, body, contentType, null, timeout);
                operation = new RequestOperation(transfer);
            }
            return operation;
        }

        public string GetResponseHeader(string name)
        {
            if (transfer == null || !transfer.isDone)
                return null;
            string value;
            return transfer.result.headers.TryGetValue(name, out value) ? value : null;
        }

        private byte[] ReceivedBytes()
        {
            return transfer != null && transfer.isDone ? transfer.result.bytes : new byte[0];
        }

        public void Dispose()
        {
            if (transfer != null)
                transfer.Dispose();
        }

        // What Send returns: done when the transfer has ended.
        private sealed class RequestOperation : AsyncOperation
        {
            private readonly WebTransfer transfer;

            internal RequestOperation(WebTransfer transfer)
            {
                this.transfer = transfer;
            }

            public override bool isDone
            {
                get { return transfer.isDone; }
            }

            public override float progress
            {
                get { return transfer.isDone ? 1f : 0f; }
            }
        }
    }
}
