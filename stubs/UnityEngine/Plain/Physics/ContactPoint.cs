// Stand-in of the Unity engine: ContactPoint (plain: the stand-in makes no contacts).
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; }

        public Vector3 normal { get; }
    }
}
