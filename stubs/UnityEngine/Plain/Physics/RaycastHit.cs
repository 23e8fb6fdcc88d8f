// Stand-in of the Unity engine: RaycastHit (plain: casts hit nothing, so it stays empty).
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; }

        public Vector3 point { get; }

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }
}
