// Stand-in for the Unity engine's Rigidbody2D (not the real engine): moved by Physics2D.Simulate each fixed step.
namespace UnityEngine
{
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity; // degrees per second
        public CollisionDetectionMode2D collisionDetectionMode;
        public bool isKinematic;
        public float mass = 1f;
        public float drag;

        internal Vector2 force;
        internal bool hasMoveTarget;
        internal Vector2 moveTarget;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }

        public void MovePosition(Vector2 position) { hasMoveTarget = true; moveTarget = position; }

        internal void Step(float dt)
        {
            Transform t = transform;
            if (!isKinematic)
            {
                velocity += force / mass * dt;
                if (drag > 0f) velocity *= 1f / (1f + dt * drag);
            }
            force = Vector2.zero;
            Vector3 p = t.position;
            if (hasMoveTarget)
            {
                hasMoveTarget = false;
                t.position = new Vector3(moveTarget.x, moveTarget.y, p.z);
            }
            else if (velocity != Vector2.zero)
                t.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
            if (angularVelocity != 0f)
                t.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * t.rotation;
        }
    }
}
