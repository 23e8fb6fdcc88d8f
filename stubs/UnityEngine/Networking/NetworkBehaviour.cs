// Stand-in of the Unity engine: UnityEngine.Networking.NetworkBehaviour (real in one process: reads the state of
// the object's NetworkIdentity, which it requires; Cmd and Rpc methods are ordinary calls).
using System;

namespace UnityEngine.Networking
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] private NetworkIdentity m_Identity;

        internal NetworkIdentity identity
        {
            get
            {
                if (m_Identity == null) m_Identity = GetComponent<NetworkIdentity>();
                return m_Identity;
            }
        }

        public bool isLocalPlayer { get { return identity != null && identity.isLocalPlayer; } }

        public bool localPlayerAuthority { get { return identity != null && identity.localPlayerAuthority; } }

        public NetworkInstanceId netId { get { return identity != null ? identity.netId : new NetworkInstanceId(0); } }

        public virtual void PreStartClient()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }
    }
}
