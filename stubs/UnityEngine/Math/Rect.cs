// Stand-in of the Unity engine: Rect (real: position and size, Contains with max edges excluded,
// Overlaps, negative sizes ordered when allowInverse is true).
namespace UnityEngine
{
    public struct Rect
    {
        float m_XMin;
        float m_YMin;
        float m_Width;
        float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            m_XMin = position.x;
            m_YMin = position.y;
            m_Width = size.x;
            m_Height = size.y;
        }

        public float x { get { return m_XMin; } }
        public float y { get { return m_YMin; } }
        public float width { get { return m_Width; } }
        public float height { get { return m_Height; } }
        public float xMin { get { return m_XMin; } }
        public float yMin { get { return m_YMin; } }
        float xMax { get { return m_XMin + m_Width; } }
        float yMax { get { return m_YMin + m_Height; } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } }

        public void Set(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        /// <summary>True when the point lies inside; the max edges are outside.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        /// <summary>Contains on x and y; with allowInverse a negative width or height also counts.</summary>
        public bool Contains(Vector3 point, bool allowInverse)
        {
            if (!allowInverse)
                return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
            bool inX = (m_Width < 0f && point.x <= xMin && point.x > xMax) || (m_Width >= 0f && point.x >= xMin && point.x < xMax);
            bool inY = (m_Height < 0f && point.y <= yMin && point.y > yMax) || (m_Height >= 0f && point.y >= yMin && point.y < yMax);
            return inX && inY;
        }

        /// <summary>True when the two rectangles share an area; with allowInverse negative sizes are ordered first.</summary>
        public bool Overlaps(Rect other, bool allowInverse)
        {
            Rect self = this;
            if (allowInverse)
            {
                self = Ordered(self);
                other = Ordered(other);
            }
            return other.xMax > self.xMin && other.xMin < self.xMax && other.yMax > self.yMin && other.yMin < self.yMax;
        }

        static Rect Ordered(Rect r)
        {
            if (r.m_Width < 0f)
            {
                r.m_XMin += r.m_Width;
                r.m_Width = -r.m_Width;
            }
            if (r.m_Height < 0f)
            {
                r.m_YMin += r.m_Height;
                r.m_Height = -r.m_Height;
            }
            return r;
        }
    }
}
