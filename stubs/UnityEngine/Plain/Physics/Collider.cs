// Stand-in of the Unity engine: Collider (plain: keeps what is set; nothing ever touches it).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        // No shape is computed: the bounds are empty.
        public Bounds bounds { get { return new Bounds(); } }
    }
}
