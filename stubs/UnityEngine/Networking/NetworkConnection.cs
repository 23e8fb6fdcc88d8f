// Stand-in of the Unity engine: UnityEngine.Networking.NetworkConnection (plain: one end of a connection inside this
// process — the host's local pair, or a client that never connects; nothing is sent on a network).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId = -1;
        public string address;

        internal bool isReady;
        // The other end of the connection when both ends are in this process (server end <-> client end).
        internal NetworkConnection peer;
        // The client that owns this end, for a client end.
        internal NetworkClient client;
        internal int lastError;

        private readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();

        public List<PlayerController> playerControllers { get { return m_PlayerControllers; } }

        internal void SetPlayerController(PlayerController player)
        {
            while (player.playerControllerId >= m_PlayerControllers.Count)
                m_PlayerControllers.Add(new PlayerController());
            m_PlayerControllers[player.playerControllerId] = player;
        }

        // The slot stays, emptied, so the other ids keep their places.
        internal void RemovePlayerController(short playerControllerId)
        {
            if (playerControllerId >= 0 && playerControllerId < m_PlayerControllers.Count)
                m_PlayerControllers[playerControllerId] = new PlayerController();
        }

        internal bool GetPlayerController(short playerControllerId, out PlayerController player)
        {
            player = null;
            if (playerControllerId < 0 || playerControllerId >= m_PlayerControllers.Count) return false;
            PlayerController pc = m_PlayerControllers[playerControllerId];
            if (pc == null || !pc.IsValid) return false;
            player = pc;
            return true;
        }

        public override string ToString()
        {
            return "connectionId: " + connectionId + " address: " + address + " isReady: " + isReady;
        }
    }
}
