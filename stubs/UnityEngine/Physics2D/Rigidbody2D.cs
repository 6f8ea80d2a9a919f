// Stand-in for UnityEngine.Rigidbody2D and RigidbodyType2D (Unity engine): the body's position is its
// transform's; a dynamic body moves by its velocity, gains gravity and turns by its angular velocity
// each physics step. No collision response.
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public partial class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

        public Vector2 velocity;

        // Degrees per second.
        public float angularVelocity;

        public float gravityScale = 1f;

        // A kinematic body that also gets collision messages against static and kinematic bodies.
        public bool useFullKinematicContacts;

        public Vector2 position
        {
            get
            {
                Vector3 p = transform.position;
                return new Vector2(p.x, p.y);
            }
            set
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(value.x, value.y, p.z);
            }
        }

        internal void Integrate(float step)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            Vector2 g = Physics2D.gravity;
            velocity = new Vector2(velocity.x + g.x * gravityScale * step, velocity.y + g.y * gravityScale * step);
            if (velocity.x != 0f || velocity.y != 0f)
            {
                position = position + velocity * step;
            }
            if (angularVelocity != 0f)
            {
                transform.Rotate(0f, 0f, angularVelocity * step);
            }
        }
    }
}
