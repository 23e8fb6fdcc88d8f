// Stand-in of the Unity engine: UnityEngine.Networking.NetworkServer (real in one process, with no socket: the
// connection of the host's local client at index 0, spawned objects and their net ids, player objects of
// connections, readiness; the NetworkManager that started it gets the server callbacks).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        private static readonly ReadOnlyCollection<NetworkConnection> s_ReadOnlyConnections = s_Connections.AsReadOnly();
        private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Spawned = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        private static uint s_NextNetId = 1;
        private static NetworkManager s_Manager;

        public static bool active { get; private set; }

        public static bool localClientActive { get; private set; }

        public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ReadOnlyConnections; } }

        internal static int listenPort { get; private set; }

        // Starts the server for the manager; no socket is opened.
        internal static bool Listen(NetworkManager manager, int port)
        {
            if (active)
            {
                Debug.LogError("NetworkServer: already listening on port " + listenPort);
                return false;
            }
            NetworkLoop.Ensure();
            s_Manager = manager;
            listenPort = port;
            active = true;
            return true;
        }

        // The host's local client: the pair of connection ends; the server hears of it at once.
        internal static NetworkConnection AddLocalClient(NetworkClient client)
        {
            NetworkConnection serverEnd = new NetworkConnection { connectionId = 0, address = "localClient" };
            NetworkConnection clientEnd = new NetworkConnection { connectionId = 0, address = "localServer", peer = serverEnd };
            serverEnd.peer = clientEnd;
            SetConnection(serverEnd);
            localClientActive = true;
            client.SetLocalConnection(clientEnd);
            // The manager is called directly here. In UNet, the manager registers message
            // handlers, and the server reaches OnServerConnect through the Connect handler.
            if (s_Manager != null) s_Manager.OnServerConnect(serverEnd);
            return clientEnd;
        }

        // The host's local client left, silently.
        internal static void RemoveClientEnd(NetworkConnection serverEnd)
        {
            localClientActive = false;
            serverEnd.peer = null;
            if (serverEnd.connectionId < 0 || serverEnd.connectionId >= s_Connections.Count || s_Connections[serverEnd.connectionId] != serverEnd)
                return;
            s_Connections[serverEnd.connectionId] = null;
            while (s_Connections.Count > 0 && s_Connections[s_Connections.Count - 1] == null)
                s_Connections.RemoveAt(s_Connections.Count - 1);
        }

        private static void SetConnection(NetworkConnection conn)
        {
            while (s_Connections.Count <= conn.connectionId) s_Connections.Add(null);
            s_Connections[conn.connectionId] = conn;
        }

        // Stops the server: objects spawned from prefabs are destroyed, scene objects forget their net state.
        internal static void Shutdown()
        {
            if (!active) return;
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(s_Spawned.Values))
            {
                if (identity == null) continue;
                bool fromPrefab = identity.m_SpawnedFromPrefab;
                identity.ResetState();
                if (fromPrefab) Object.Destroy(identity.gameObject);
            }
            s_Spawned.Clear();
            foreach (NetworkConnection conn in s_Connections.ToArray())
            {
                if (conn == null) continue;
                conn.peer = null;
            }
            s_Connections.Clear();
            active = false;
            localClientActive = false;
            s_Manager = null;
        }

        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity identity = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
                return;
            }
            SpawnIdentity(identity, true);
        }

        // Spawns the scene's network objects that are not spawned yet.
        public static bool SpawnObjects()
        {
            if (!active) return false;
            foreach (NetworkIdentity identity in Object.FindObjectsOfType<NetworkIdentity>())
                if (!identity.m_IsServer) SpawnIdentity(identity, false);
            return true;
        }

        private static void SpawnIdentity(NetworkIdentity identity, bool fromPrefab)
        {
            if (identity.m_IsServer && s_Spawned.ContainsKey(identity.netId)) return;
            identity.netId = new NetworkInstanceId(s_NextNetId++);
            identity.m_IsServer = true;
            identity.m_SpawnedFromPrefab = fromPrefab;
            s_Spawned[identity.netId] = identity;
            // The clients of this process share the object: it starts on the client once one of them is ready.
            foreach (NetworkConnection conn in s_Connections)
            {
                if (conn != null && conn.isReady && conn.peer != null)
                {
                    identity.StartOnClient();
                    break;
                }
            }
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity identity = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
                return false;
            }
            if (conn == null) return false;
            PlayerController existing;
            if (conn.GetPlayerController(playerControllerId, out existing) && existing.gameObject != null)
            {
                Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
                return false;
            }
            conn.SetPlayerController(new PlayerController(player, playerControllerId));
            SetClientReady(conn);
            if (!identity.m_IsServer && active) SpawnIdentity(identity, true);

            // The client end is in this process: the object is its local player at once.
            NetworkConnection clientEnd = conn.peer;
            // Only a client end in this process is set up here. For a remote client, UNet also
            // sends an owner message naming the object that is its player.
            if (clientEnd != null)
            {
                PlayerController local = new PlayerController(player, playerControllerId);
                clientEnd.SetPlayerController(local);
                ClientScene.SetLocalPlayer(local);
                identity.StartOnClient();
                identity.StartLocalPlayer();
            }
            return true;
        }

        internal static void SetClientReady(NetworkConnection conn)
        {
            if (conn.isReady) return;
            conn.isReady = true;
            // A connection with no peer gets nothing here. UNet would send a remote connection
            // spawn messages for the objects it observes.
            if (conn.peer == null) return;
            foreach (NetworkIdentity identity in new List<NetworkIdentity>(s_Spawned.Values))
                if (identity != null) identity.StartOnClient();
        }

        // Every connection stops being ready; its client hears of it a frame later.
        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnection conn in s_Connections)
            {
                if (conn == null || !conn.isReady) continue;
                conn.isReady = false;
                NetworkConnection clientEnd = conn.peer;
                if (clientEnd != null && clientEnd.client != null)
                {
                    NetworkLoop.Post(clientEnd.client, () =>
                    {
                        clientEnd.isReady = false;
                        ClientScene.SetNotReady();
                    });
                }
            }
        }

        /// <summary>
        /// Internal in this stub; UNet's NetworkServer.Destroy is public and also sends each
        /// observing client a message to destroy the object.
        /// </summary>
        internal static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null)
            {
                NetworkIdentity spawned;
                if (s_Spawned.TryGetValue(identity.netId, out spawned) && ReferenceEquals(spawned, identity))
                    s_Spawned.Remove(identity.netId);
                identity.ResetState();
            }
            Object.Destroy(obj);
        }

        /// <summary>
        /// Internal in this stub; UNet's DestroyPlayersForConnection is public.
        /// </summary>
        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (PlayerController pc in conn.playerControllers.ToArray())
                if (pc != null && pc.gameObject != null) Destroy(pc.gameObject);
            conn.playerControllers.Clear();
        }

        internal static GameObject FindSpawned(NetworkInstanceId netId)
        {
            NetworkIdentity identity;
            if (s_Spawned.TryGetValue(netId, out identity) && identity != null) return identity.gameObject;
            return null;
        }

        // ---- what the clients of this process send ----

        internal static void OnClientReady(NetworkConnection serverEnd)
        {
            if (active && s_Manager != null) s_Manager.OnServerReady(serverEnd);
        }

        internal static void OnAddPlayer(NetworkConnection serverEnd, short playerControllerId, byte[] extraMessage)
        {
            if (!active || s_Manager == null) return;
            if (extraMessage != null)
                s_Manager.OnServerAddPlayer(serverEnd, playerControllerId, new NetworkReader(extraMessage));
            else
                s_Manager.OnServerAddPlayer(serverEnd, playerControllerId);
        }

        internal static void OnRemovePlayer(NetworkConnection serverEnd, short playerControllerId)
        {
            if (!active || s_Manager == null) return;
            PlayerController player;
            if (serverEnd.GetPlayerController(playerControllerId, out player))
            {
                s_Manager.OnServerRemovePlayer(serverEnd, player);
                serverEnd.RemovePlayerController(playerControllerId);
            }
        }

        internal static void ResetState()
        {
            s_Connections.Clear();
            s_Spawned.Clear();
            s_NextNetId = 1;
            s_Manager = null;
            listenPort = 0;
            active = false;
            localClientActive = false;
        }
    }
}
