// Stand-in of the Unity engine: ThreadPriority (Application.backgroundLoadingPriority; plain: kept, nothing loads in the background).
namespace UnityEngine
{
    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }
}
