// Stand-in of the Unity engine: CombineInstance (a mesh and its matrix, for Mesh.CombineMeshes).
namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }
}
