// Stand-in of the Unity engine: NetworkReachability (the kinds of connection Application.internetReachability reports).
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0
    }
}
