// Stand-in of the Unity engine: SpriteRenderer (plain: keeps its sprite).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
