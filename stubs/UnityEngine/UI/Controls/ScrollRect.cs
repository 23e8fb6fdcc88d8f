// Stand-in of the Unity engine: ScrollRect (plain: keeps the content, viewport, scrollbars, directions and the
// normalized position set; nothing scrolls by itself).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public Scrollbar verticalScrollbar { get; set; }

        // A fresh view shows the top of its content.
        public Vector2 normalizedPosition { get; set; } = new Vector2(0f, 1f);
    }
}
