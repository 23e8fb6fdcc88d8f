// Stand-in of the Unity engine: UnityEngine.Networking.NetworkManager (real in one process, host mode: StartHost
// starts the server and its local client and raises OnStartHost, OnServerConnect and OnStartClient at once and
// OnClientConnect a frame later; StartClient never connects: a frame later OnClientDisconnect (an IP address or
// "localhost") or OnClientError (a name); the base callbacks do what UNet's do. No socket is opened and nothing
// is sent on a network).
using System;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        [SerializeField] private string m_NetworkAddress = "localhost";
        [SerializeField] private int m_NetworkPort = 7777;

        [NonSerialized] public NetworkClient client;
        [NonSerialized] public bool isNetworkActive;
        [NonSerialized] public NetworkMatch matchMaker;

        public string networkAddress
        {
            get { return m_NetworkAddress; }
            set { m_NetworkAddress = value; }
        }

        public int networkPort
        {
            get { return m_NetworkPort; }
            set { m_NetworkPort = value; }
        }

        public NetworkClient StartHost()
        {
            OnStartHost();
            if (StartServer())
            {
                NetworkClient localClient = ConnectLocalClient();
                OnStartClient(localClient);
                return localClient;
            }
            return null;
        }

        /// <summary>
        /// Private in this stub and calls no OnStartServer; in UNet, StartServer is public and
        /// raises OnStartServer.
        /// </summary>
        private bool StartServer()
        {
            if (!NetworkServer.Listen(this, m_NetworkPort)) return false;
            isNetworkActive = true;
            NetworkServer.SpawnObjects();
            return true;
        }

        private NetworkClient ConnectLocalClient()
        {
            if (client != null) client.Shutdown();
            client = new NetworkClient(this);
            NetworkServer.AddLocalClient(client);
            return client;
        }

        public NetworkClient StartClient()
        {
            isNetworkActive = true;
            if (string.IsNullOrEmpty(m_NetworkAddress))
            {
                Debug.LogError("Must set the Network Address field in the manager");
                return null;
            }
            if (client != null) client.Shutdown();
            NetworkLoop.Ensure();
            client = new NetworkClient(this);
            client.Connect(m_NetworkAddress);
            OnStartClient(client);
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        /// <summary>
        /// No OnStopServer runs here, unlike UNet's StopServer, which calls it before the server
        /// shuts down.
        /// </summary>
        private void StopServer()
        {
            if (!NetworkServer.active) return;
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            if (client != null)
            {
                client.Shutdown();
                client = null;
            }
            ClientScene.Shutdown();
            isNetworkActive = false;
        }

        // ---- server callbacks ----

        public virtual void OnServerConnect(NetworkConnection conn)
        {
        }

        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            if (conn.playerControllers.Count == 0)
                Debug.Log("Ready with no player object");
            NetworkServer.SetClientReady(conn);
        }

        /// <summary>
        /// This always logs the error because this stub has no playerPrefab. UNet's version logs it
        /// only when no prefab is set. Otherwise UNet instantiates the prefab and passes it to
        /// AddPlayerForConnection.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
        {
            OnServerAddPlayer(conn, playerControllerId);
        }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null)
                NetworkServer.Destroy(player.gameObject);
        }

        public virtual void OnServerError(NetworkConnection conn, int errorCode)
        {
        }

        // ---- client callbacks ----

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            // This always readies the connection and adds player 0. UNet does this only when
            // autoCreatePlayer is set and no online scene is still to load.
            ClientScene.Ready(conn);
            ClientScene.AddPlayer(conn, 0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
            if (conn.lastError == NetworkClient.ErrorTimeout)
                Debug.LogError("ClientDisconnected due to error: Timeout");
        }

        public virtual void OnClientError(NetworkConnection conn, int errorCode)
        {
        }

        public virtual void OnDropConnection(bool success, string extendedInfo)
        {
        }

        // ---- start and stop callbacks ----

        public virtual void OnStartHost()
        {
        }

        public virtual void OnStartClient(NetworkClient client)
        {
        }

        public virtual void OnStopHost()
        {
        }
    }
}
