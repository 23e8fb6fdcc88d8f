// Stand-in of the Unity engine: WWW (real: reads file:// URLs and plain paths, fetches http(s) from 127.0.0.1 through
// HttpClient without blocking the frame loop; a coroutine can yield on it; a failure fills error; assetBundle reads the
// zip bundle; texture and textureNonReadable are blank placeholders).
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string url;
        private readonly WebTransfer transfer;
        private AssetBundle bundle;

        public WWW(string url)
        {
            this.url = url;
            transfer = WebTransfer.Start(url, "GET", null, null, null, 0);
        }

        public override bool keepWaiting
        {
            get { return !transfer.isDone; }
        }

        public bool isDone
        {
            get { return transfer.isDone; }
        }

        public float progress
        {
            get { return transfer.isDone ? 1f : 0f; }
        }

        /// <summary>Null while running and on success; the reason once a transfer failed.</summary>
        public string error
        {
            get { return transfer.isDone ? transfer.result.error : null; }
        }

        public byte[] bytes
        {
            get { return transfer.isDone ? transfer.result.bytes : new byte[0]; }
        }

        public string text
        {
            get { return WebTransfer.DecodeText(bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && transfer.isDone && transfer.result.error == null)
                    bundle = AssetBundle.FromZip(bytes, BundleName());
                return bundle;
            }
        }

        public Texture2D texture
        {
            get { return AssetBundle.PlaceholderTexture(BundleName()); }
        }

        public Texture2D textureNonReadable
        {
            get { return AssetBundle.PlaceholderTexture(BundleName()); }
        }

        private string BundleName()
        {
            string path = url ?? string.Empty;
            int query = path.IndexOfAny(new[] { '?', '#' });
            if (query >= 0)
                path = path.Substring(0, query);
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        public void Dispose()
        {
            transfer.Dispose();
        }
    }
}
