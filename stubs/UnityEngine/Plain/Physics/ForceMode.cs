// Stand-in of the Unity engine: ForceMode.
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1,
        VelocityChange = 2
    }
}
