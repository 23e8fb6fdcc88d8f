// Stand-in of the Unity engine: Canvas (plain: keeps the camera and sorting settings; nothing is drawn).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        public bool overrideSorting { get; set; }
    }
}
