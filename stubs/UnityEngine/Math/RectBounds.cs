// Stand-in for UnityEngine.Rect and UnityEngine.Bounds (Unity engine): 2D rectangle and axis-aligned box.
namespace UnityEngine
{
    public partial struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 min => new Vector2(x, y);
        public Vector2 max => new Vector2(x + width, y + height);
    }

    public partial struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center => m_Center;
        public Vector3 extents => m_Extents;
        public Vector3 size => m_Extents * 2f;

        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        // Grows the size by amount on every axis (shrinks when negative).
        public void Expand(float amount)
        {
            amount *= 0.5f;
            m_Extents = new Vector3(m_Extents.x + amount, m_Extents.y + amount, m_Extents.z + amount);
        }
    }
}
