// Stand-in of the Unity engine: RenderTextureReadWrite.
namespace UnityEngine
{
    public enum RenderTextureReadWrite
    {
        Default = 0
    }
}
