// Stand-in of the Unity engine: TextAnchor.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4
    }
}
