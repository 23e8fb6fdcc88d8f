// Stand-in of the Unity engine: MeshRenderer (plain).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
