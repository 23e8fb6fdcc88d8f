// Stand-in of the Unity engine: NetworkReachability (the kinds of connection Application.internetReachability reports).
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }
}
