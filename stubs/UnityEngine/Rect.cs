// Stand-in for Unity's engine API (UnityEngine.Rect): only the members Landscape Builder calls, doing the real work.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D rectangle defined by its minimum corner, width and height.
    /// </summary>
    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        /// <summary>A rectangle from its minimum and maximum coordinates.</summary>
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        /// <summary>The minimum X coordinate; setting it keeps xMax.</summary>
        public float xMin { get { return m_XMin; } set { float oldxmax = xMax; m_XMin = value; m_Width = oldxmax - m_XMin; } }
        /// <summary>The minimum Y coordinate; setting it keeps yMax.</summary>
        public float yMin { get { return m_YMin; } set { float oldymax = yMax; m_YMin = value; m_Height = oldymax - m_YMin; } }
        /// <summary>The maximum X coordinate; setting it keeps xMin.</summary>
        public float xMax { get { return m_Width + m_XMin; } set { m_Width = value - m_XMin; } }
        /// <summary>The maximum Y coordinate; setting it keeps yMin.</summary>
        public float yMax { get { return m_Height + m_YMin; } set { m_Height = value - m_YMin; } }

        /// <summary>The centre of the rectangle.</summary>
        public Vector2 center { get { return new Vector2(x + m_Width / 2f, y + m_Height / 2f); } }

        /// <summary>True when the point lies inside: minimum edges included, maximum edges excluded.</summary>
        public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }

        /// <summary>True when the two rectangles overlap (touching edges do not count).</summary>
        public bool Overlaps(Rect other) { return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }
}
