// Stand-in of the Unity engine: SkinnedMeshRenderer (plain).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
