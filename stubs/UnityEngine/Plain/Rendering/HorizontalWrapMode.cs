// Stand-in of the Unity engine: HorizontalWrapMode.
namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Overflow = 1
    }
}
