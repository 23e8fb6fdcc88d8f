// Stand-in of the Unity engine: BoxCollider (plain).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
    }
}
