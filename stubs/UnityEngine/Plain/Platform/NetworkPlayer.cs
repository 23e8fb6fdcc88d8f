// Stand-in of the Unity engine: UnityEngine.NetworkPlayer (legacy networking; plain: the local player at 127.0.0.1).
// It lives inside namespace UnityEngine: the game declares its own global NetworkPlayer.
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        public string ipAddress { get { return "127.0.0.1"; } }
    }
}
