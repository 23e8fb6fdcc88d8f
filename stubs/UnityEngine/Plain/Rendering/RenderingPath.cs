// Stand-in of the Unity engine: RenderingPath (plain: only copied from camera to camera).
namespace UnityEngine
{
    public enum RenderingPath
    {
    }
}
