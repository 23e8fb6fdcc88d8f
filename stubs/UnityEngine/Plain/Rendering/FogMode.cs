// Stand-in of the Unity engine: FogMode.
namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        ExponentialSquared = 3
    }
}
