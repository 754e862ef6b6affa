// Part of the engine stand-in (replaces Unity): the 2D rectangle value type.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Rect also has xMin, xMax, center, position, Contains and Overlaps; this stub offers
    /// none of them.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public Vector2 min { get { return new Vector2(m_XMin, m_YMin); } }
        public Vector2 max { get { return new Vector2(m_XMin + m_Width, m_YMin + m_Height); } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
