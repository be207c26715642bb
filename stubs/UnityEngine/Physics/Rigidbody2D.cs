// Stand-in for the Unity engine's Rigidbody2D (not the real engine): moved by Physics2D.Simulate each fixed step; a
// dynamic body's solid colliders stop at the solid colliders given to Step.
using System.Collections.Generic;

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

        internal void Step(float dt, List<(Collider2D col, Shape2D shape)> solids)
        {
            Transform t = transform;
            if (!isKinematic && drag > 0f) velocity *= 1f / (1f + dt * drag);
            Vector3 p = t.position;
            if (velocity != Vector2.zero)
            {
                Vector2 move = isKinematic ? velocity * dt : Unblocked(velocity * dt, solids);
                t.position = new Vector3(p.x + move.x, p.y + move.y, p.z);
            }
            if (angularVelocity != 0f)
                t.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * t.rotation;
        }

        // The move, cut short so that the solid colliders on the body's own object enter no solid they were not
        // already in: the body goes as far as it can, then slides along the solid it met (the part of the move
        // along that solid's surface, round a corner too), as the engine does.
        Vector2 Unblocked(Vector2 move, List<(Collider2D col, Shape2D shape)> solids)
        {
            foreach (Collider2D own in GetComponents<Collider2D>())
            {
                if (own.isTrigger || !own.enabled || !own.TryShape(out Shape2D s)) continue;
                var near = new List<Shape2D>();
                Shape2D reach = s.Grown(move.magnitude);
                foreach (var (col, shape) in solids)
                    if (reach.Overlaps(shape) && !s.Overlaps(shape.Grown(-Physics2D.Slop)) && !ReferenceEquals(col.attachedRigidbody, this)
                        && !Physics2D.Ignored(own, col))
                        near.Add(shape.Grown(-Physics2D.Slop));
                Vector2 done = Vector2.zero, rest = move;
                for (int pass = 0; pass < 3 && rest.sqrMagnitude > 1e-12f; pass++)
                {
                    if (Free(s, done + rest, near, out _)) { done += rest; break; }
                    float lo = 0f, hi = 1f;
                    for (int i = 0; i < 12; i++)
                    {
                        float mid = (lo + hi) / 2f;
                        if (Free(s, done + rest * mid, near, out _)) lo = mid; else hi = mid;
                    }
                    Free(s, done + rest * hi, near, out Shape2D met);
                    done += rest * lo;
                    rest *= 1f - lo;
                    Shape2D at = s;
                    at.center += done;
                    Vector2 n = at.Away(met);
                    rest -= n * Mathf.Min(0f, Vector2.Dot(rest, n));
                }
                move = done;
            }
            return move;
        }

        static bool Free(Shape2D s, Vector2 offset, List<Shape2D> near, out Shape2D met)
        {
            s.center += offset;
            met = default;
            foreach (Shape2D shape in near)
                if (s.Overlaps(shape)) { met = shape; return false; }
            return true;
        }
    }
}
