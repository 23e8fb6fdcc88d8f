// Stand-in of the Unity engine: VerticalWrapMode.
namespace UnityEngine
{
    public enum VerticalWrapMode
    {
        Truncate = 0
    }
}
