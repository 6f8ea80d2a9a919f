// Stand-in for UnityEngine.RaycastHit2D, Collision2D and ContactPoint2D (Unity engine): results of
// queries and the argument of the OnCollision*2D messages.
namespace UnityEngine
{
    public partial struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Collider2D collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public partial struct ContactPoint2D
    {
        public Vector2 point;
    }

    public partial class Collision2D
    {
        internal Collider2D other;
        internal ContactPoint2D[] contactPoints;

        public Collider2D collider { get { return other; } }

        public Transform transform { get { return other != null ? other.transform : null; } }

        public ContactPoint2D[] contacts { get { return contactPoints; } }
    }
}
