// Stand-in of the Unity engine: CapsuleCollider (plain: keeps its radius).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }
}
