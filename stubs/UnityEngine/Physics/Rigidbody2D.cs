// Stand-in for the Unity engine's Rigidbody2D (not the real engine): moved by Physics2D.Simulate each fixed step.
namespace UnityEngine
{
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity; // degrees per second
        public CollisionDetectionMode2D collisionDetectionMode;
        public bool isKinematic;
        public float drag;

        internal void Step(float dt)
        {
            Transform t = transform;
            if (!isKinematic && drag > 0f) velocity *= 1f / (1f + dt * drag);
            Vector3 p = t.position;
            if (velocity != Vector2.zero)
                t.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
            if (angularVelocity != 0f)
                t.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * t.rotation;
        }
    }
}
