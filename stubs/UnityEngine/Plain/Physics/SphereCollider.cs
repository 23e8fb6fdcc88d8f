// Stand-in of the Unity engine: SphereCollider (plain: keeps its radius).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }
}
