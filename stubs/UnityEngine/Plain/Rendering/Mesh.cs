// Stand-in of the Unity engine: Mesh (plain: keeps its texture coordinates; combining joins those of the parts).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector2[] uvs = new Vector2[0];

        public Vector2[] uv
        {
            get { return (Vector2[])uvs.Clone(); }
            set { uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            CombineMeshes(combine, true, true);
        }

        /// <summary>
        /// Only uvs are joined and both flags are ignored, while Unity joins all vertex data.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector2> joined = new List<Vector2>();
            if (combine != null)
            {
                foreach (CombineInstance part in combine)
                {
                    if (part.mesh != null)
                        joined.AddRange(part.mesh.uvs);
                }
            }
            uvs = joined.ToArray();
        }
    }
}
