// Stand-in of the Unity engine: UnityEngine.Networking.NetworkIdentity (real in one process: the net id the
// server gives at spawn, whether the object was started on a client and is its local player; the inspector's
// localPlayerAuthority).
using System;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        // Inspector setting: the owning client has authority over this object (copied by Instantiate).
        [SerializeField] private bool m_LocalPlayerAuthority;

        // Run-time state (not copied by Instantiate).
        [NonSerialized] private NetworkInstanceId m_NetId;
        [NonSerialized] internal bool m_IsServer;
        [NonSerialized] internal bool m_IsClient;
        [NonSerialized] internal bool m_IsLocalPlayer;
        [NonSerialized] internal bool m_SpawnedFromPrefab;

        public NetworkInstanceId netId
        {
            get { return m_NetId; }
            internal set { m_NetId = value; }
        }

        public bool localPlayerAuthority
        {
            get { return m_LocalPlayerAuthority; }
            set { m_LocalPlayerAuthority = value; }
        }

        internal bool isLocalPlayer { get { return m_IsLocalPlayer; } }

        // The object starts on a client in this process: PreStartClient on each of its network behaviours.
        internal void StartOnClient()
        {
            if (m_IsClient) return;
            m_IsClient = true;
            foreach (NetworkBehaviour nb in Behaviours())
                nb.PreStartClient();
        }

        // The object becomes the local player of the client in this process.
        internal void StartLocalPlayer()
        {
            m_IsLocalPlayer = true;
            foreach (NetworkBehaviour nb in Behaviours())
                nb.OnStartLocalPlayer();
        }

        internal void ResetState()
        {
            netId = new NetworkInstanceId(0);
            m_IsServer = false;
            m_IsClient = false;
            m_IsLocalPlayer = false;
            m_SpawnedFromPrefab = false;
        }

        private NetworkBehaviour[] Behaviours()
        {
            if (m_GameObject == null) return new NetworkBehaviour[0];
            return System.Array.ConvertAll(
                m_GameObject.m_Components.FindAll(c => c is NetworkBehaviour && IsAlive(c)).ToArray(),
                c => (NetworkBehaviour)c);
        }
    }
}
