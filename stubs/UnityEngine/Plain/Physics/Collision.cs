// Stand-in of the Unity engine: Collision (plain: the stand-in simulates nothing, so it never reports a collision).
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; }

        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }

        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public ContactPoint[] contacts { get; } = new ContactPoint[0];
    }
}
