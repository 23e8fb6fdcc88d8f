// Stand-in of the Unity engine: TextureWrapMode.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Clamp = 1
    }
}
