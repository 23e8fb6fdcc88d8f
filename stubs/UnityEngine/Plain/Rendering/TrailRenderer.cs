// Stand-in of the Unity engine: TrailRenderer (plain: keeps its trail time).
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }
}
