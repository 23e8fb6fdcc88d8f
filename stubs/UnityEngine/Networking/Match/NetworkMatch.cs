// Stand-in of the Unity engine: UnityEngine.Networking.Match.NetworkMatch (plain: the matchmaker is never set up,
// so NetworkManager.matchMaker stays null).
namespace UnityEngine.Networking.Match
{
    public class NetworkMatch : MonoBehaviour
    {
    }
}
