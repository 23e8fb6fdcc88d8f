// Stand-in of the Unity engine: UnityEngine.Networking.NetworkClient (plain, one process: the host's local client
// connects to the local server; a client to an address fails a frame later — a disconnect for an IP address or
// "localhost", an error for a name, which is never looked up. Nothing is sent on a network).
using System.Collections.Generic;
using System.Net;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        // UNet's error codes that the stand-in reports.
        internal const int ErrorTimeout = 6;
        internal const int ErrorDNSFailure = 11;

        private static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

        internal readonly NetworkManager m_Manager;
        private NetworkConnection m_Connection;

        internal NetworkClient(NetworkManager manager)
        {
            m_Manager = manager;
            s_Clients.Add(this);
        }

        public static bool active { get { return s_Clients.Count > 0; } }

        public NetworkConnection connection { get { return m_Connection; } }

        // No network: the round trip is instant.
        public int GetRTT()
        {
            return 0;
        }

        // The host's local client: the client end of the local pair.
        internal void SetLocalConnection(NetworkConnection clientEnd)
        {
            m_Connection = clientEnd;
            clientEnd.client = this;
            NetworkLoop.Post(this, RaiseConnect);
        }

        internal void Connect(string address)
        {
            m_Connection = new NetworkConnection { connectionId = 0, address = address, client = this };
            string host = address.Trim();
            IPAddress ip;
            bool isIp = IPAddress.TryParse(host, out ip);
            bool loopback = string.Equals(host, "localhost", System.StringComparison.OrdinalIgnoreCase) || (isIp && IPAddress.IsLoopback(ip));
            if (loopback || isIp)
            {
                NetworkLoop.Post(this, () =>
                {
                    m_Connection.lastError = ErrorTimeout;
                    if (m_Manager != null) m_Manager.OnClientDisconnect(m_Connection);
                });
            }
            else
            {
                NetworkLoop.Post(this, () =>
                {
                    m_Connection.lastError = ErrorDNSFailure;
                    if (m_Manager != null) m_Manager.OnClientError(m_Connection, ErrorDNSFailure);
                });
            }
        }

        private void RaiseConnect()
        {
            if (m_Manager != null) m_Manager.OnClientConnect(m_Connection);
        }

        // Drops what was still to come and leaves the server of this process.
        internal void Shutdown()
        {
            NetworkLoop.Cancel(this);
            s_Clients.Remove(this);
            if (m_Connection != null)
            {
                if (m_Connection.peer != null) NetworkServer.RemoveClientEnd(m_Connection.peer);
                m_Connection.peer = null;
            }
        }

        internal static void ResetState()
        {
            s_Clients.Clear();
        }
    }
}
