// Stand-in of the Unity engine: Cloth (plain: keeps the sphere colliders it is given; no simulation).
namespace UnityEngine
{
    public class Cloth : Component
    {
        public ClothSphereColliderPair[] sphereColliders { get; set; } = new ClothSphereColliderPair[0];
    }

    public struct ClothSphereColliderPair
    {
        public SphereCollider first { get; set; }

        public ClothSphereColliderPair(SphereCollider a)
        {
            first = a;
        }
    }
}
