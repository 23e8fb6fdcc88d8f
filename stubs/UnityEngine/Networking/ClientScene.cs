// Stand-in of the Unity engine: UnityEngine.Networking.ClientScene (real in one process: the client's readiness,
// its local players, registered prefabs; Ready, AddPlayer and RemovePlayer reach the server of this process at once,
// an AddPlayer's extra message as the bytes it serializes to).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        private const int MaxLocalPlayers = 32;

        private static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();
        private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        private static bool s_IsReady;
        private static NetworkConnection s_ReadyConnection;

        public static List<PlayerController> localPlayers { get { return s_LocalPlayers; } }

        public static bool ready { get { return s_IsReady; } }

        public static bool Ready(NetworkConnection conn)
        {
            if (s_IsReady)
            {
                Debug.LogError("A connection has already been set as ready. There can only be one.");
                return false;
            }
            if (conn == null)
            {
                Debug.LogError("Ready() called with invalid connection object: conn=null");
                return false;
            }
            s_IsReady = true;
            s_ReadyConnection = conn;
            conn.isReady = true;
            if (conn.peer != null) NetworkServer.OnClientReady(conn.peer);
            return true;
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            return AddPlayer(readyConn, playerControllerId, null);
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
        {
            if (playerControllerId < 0)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is negative");
                return false;
            }
            // UNet also logs a warning when the id is above half of this maximum; this stub gives
            // no such warning.
            if (playerControllerId > MaxLocalPlayers)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is too high, max is " + MaxLocalPlayers);
                return false;
            }
            while (playerControllerId >= s_LocalPlayers.Count)
                s_LocalPlayers.Add(new PlayerController());

            if (readyConn == null)
            {
                if (!s_IsReady)
                {
                    Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
                    return false;
                }
            }
            else
            {
                s_IsReady = true;
                s_ReadyConnection = readyConn;
            }

            // The in-use check reads this slot of the client's own local-player list, whereas UNet
            // looks the id up in the ready connection's player controllers.
            PlayerController existing = s_LocalPlayers[playerControllerId];
            if (existing.IsValid && existing.gameObject != null)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }

            byte[] extra = null;
            if (extraMessage != null)
            {
                NetworkWriter writer = new NetworkWriter();
                extraMessage.Serialize(writer);
                if (writer.Position > 0) extra = writer.ToArray();
            }
            if (s_ReadyConnection.peer != null)
                NetworkServer.OnAddPlayer(s_ReadyConnection.peer, playerControllerId, extra);
            return true;
        }

        public static bool RemovePlayer(short playerControllerId)
        {
            PlayerController player;
            if (s_ReadyConnection != null && s_ReadyConnection.GetPlayerController(playerControllerId, out player))
            {
                // Unlike UNet's RemovePlayer, which also destroys the removed player's object on
                // the client, this method does not destroy the object itself.
                if (s_ReadyConnection.peer != null) NetworkServer.OnRemovePlayer(s_ReadyConnection.peer, playerControllerId);
                s_ReadyConnection.RemovePlayerController(playerControllerId);
                if (playerControllerId < s_LocalPlayers.Count) s_LocalPlayers[playerControllerId] = new PlayerController();
                return true;
            }
            Debug.LogError("Failed to find player ID " + playerControllerId);
            return false;
        }

        // The clients of this process share the server's objects.
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return NetworkServer.FindSpawned(netId);
        }

        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("Could not register prefab: it is null");
                return;
            }
            if (prefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component");
                return;
            }
            // Prefabs are keyed by name here, so a second prefab with the same name replaces the
            // first, whereas UNet keys registered prefabs by their NetworkIdentity's asset id.
            s_Prefabs[prefab.name] = prefab;
        }

        internal static void SetLocalPlayer(PlayerController player)
        {
            while (player.playerControllerId >= s_LocalPlayers.Count)
                s_LocalPlayers.Add(new PlayerController());
            s_LocalPlayers[player.playerControllerId] = player;
        }

        internal static void SetNotReady()
        {
            s_IsReady = false;
        }

        // The client stopped: no ready connection, no local players (registered prefabs stay).
        internal static void Shutdown()
        {
            s_IsReady = false;
            s_ReadyConnection = null;
            s_LocalPlayers.Clear();
        }

        internal static void ResetState()
        {
            Shutdown();
            s_Prefabs.Clear();
        }
    }
}
