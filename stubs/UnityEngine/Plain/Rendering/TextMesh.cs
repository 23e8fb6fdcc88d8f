// Stand-in of the Unity engine: TextMesh (plain: keeps its text).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; }
    }
}
