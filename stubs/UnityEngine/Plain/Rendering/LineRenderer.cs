// Stand-in of the Unity engine: LineRenderer (plain: keeps its points, colours and widths).
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private readonly List<Vector3> positions = new List<Vector3>();

        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public Color endColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public bool useWorldSpace { get; set; } = true;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0)
                return;
            // This stub grows the list to fit the index; Unity never changes positionCount here.
            while (positions.Count <= index)
                positions.Add(new Vector3());
            positions[index] = position;
        }
    }
}
