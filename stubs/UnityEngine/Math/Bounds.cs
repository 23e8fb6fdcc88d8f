// Stand-in of the Unity engine: Bounds (real: an axis-aligned box kept as its extents).
namespace UnityEngine
{
    public struct Bounds
    {
        Vector3 m_Extents;

        /// <summary>A box of the given full size around center (used by the collider and sprite stand-ins).</summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            m_Extents = size * 0.5f;
        }

        public Vector3 size { get { return m_Extents * 2f; } }
    }
}
