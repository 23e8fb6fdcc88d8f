// Stand-in of the Unity engine: Sprite (plain: a texture, the rectangle taken from it and a pivot; 100 pixels a unit).
namespace UnityEngine
{
    public class Sprite : Object
    {
        private const float PixelsPerUnit = 100f;
        private Vector2 pivot;

        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Rect textureRect { get { return rect; } }

        // Local bounds in world units, centred as the pivot (0..1 of the rectangle) puts them.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / PixelsPerUnit, rect.height / PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? string.Empty : texture.name };
        }
    }
}
