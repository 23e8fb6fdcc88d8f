// Stand-in of the Unity engine: UnityEngine.Networking.DownloadHandler (real: the body a UnityWebRequest received).
using System;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private readonly Func<byte[]> received;

        internal DownloadHandler(Func<byte[]> received)
        {
            this.received = received;
        }

        public string text
        {
            get { return WebTransfer.DecodeText(received()); }
        }
    }
}
