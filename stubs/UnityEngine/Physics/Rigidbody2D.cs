// Stands in for Unity's Rigidbody2D (with RigidbodyType2D and CollisionDetectionMode2D): no solver; its velocity moves its object.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public CollisionDetectionMode2D collisionDetectionMode;
        private RigidbodyType2D m_BodyType;
        private Vector2 m_Force;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static) velocity = Vector2.zero;
            }
        }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        // A force in the body's own axes; it acts over the next fixed step.
        public void AddRelativeForce(Vector2 relativeForce)
        {
            m_Force += (Vector2)(transform.rotation * (Vector3)relativeForce);
        }

        // One fixed step: forces and gravity change a dynamic body's velocity; the velocity moves the object.
        internal void Step(float dt)
        {
            Vector2 force = m_Force;
            m_Force = Vector2.zero;
            if (m_BodyType == RigidbodyType2D.Static) return;
            if (m_BodyType == RigidbodyType2D.Dynamic)
                velocity += (force / mass + Physics2D.gravity * gravityScale) * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }
}
