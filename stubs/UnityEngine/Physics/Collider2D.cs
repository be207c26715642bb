// Stand-in for the Unity engine's 2D colliders (not the real engine): box and circle shapes in world space (box rotation ignored).
using System.Collections.Generic;
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // Every collider made (the physics queries look only at these).
        internal static readonly List<Collider2D> made = new List<Collider2D>();
        public Collider2D() { made.Add(this); }

        // Nearest Rigidbody2D on this object or an ancestor.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public bool OverlapPoint(Vector2 point) => TryShape(out Shape2D s) && s.Contains(point);

        /// <summary>
        /// A collider type without an override has no shape in this stub, so OverlapPoint gives
        /// false for it and Physics2D never sees it; in Unity each collider's own shape is tested.
        /// </summary>
        internal virtual bool TryShape(out Shape2D s) { s = default; return false; }

        internal Vector2 WorldCenter(out Vector3 scale)
        {
            Transform t = transform;
            scale = Vector3.one;
            for (Transform p = t; p != null; p = p.parent) scale = Vector3.Scale(scale, p.localScale);
            Vector3 off = new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
            return t.position + t.rotation * off;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override bool TryShape(out Shape2D s)
        {
            Vector2 c = WorldCenter(out Vector3 sc);
            // The box stays axis-aligned in world space whatever the object's rotation, while its
            // offset turns with the object; in Unity a BoxCollider2D turns with its object.
            s = new Shape2D { circle = false, center = c, half = new Vector2(Math.Abs(size.x * sc.x) / 2f, Math.Abs(size.y * sc.y) / 2f) };
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool TryShape(out Shape2D s)
        {
            Vector2 c = WorldCenter(out Vector3 sc);
            s = new Shape2D { circle = true, center = c, radius = radius * Math.Max(Math.Abs(sc.x), Math.Abs(sc.y)) };
            return true;
        }
    }

    // A collider's shape in world space: a circle, or an axis-aligned box (half = half extents).
    internal struct Shape2D
    {
        public bool circle;
        public Vector2 center;
        public float radius;
        public Vector2 half;

        // The same shape, by more (or less) all round.
        public Shape2D Grown(float by) => new Shape2D { circle = circle, center = center, radius = radius + by, half = new Vector2(half.x + by, half.y + by) };

        // The way out of o for this shape where they meet: from o's nearest point (a box's corner too), or out of
        // the nearer face of two boxes.
        public Vector2 Away(Shape2D o)
        {
            if (!circle && !o.circle)
            {
                float px = half.x + o.half.x - Math.Abs(center.x - o.center.x), py = half.y + o.half.y - Math.Abs(center.y - o.center.y);
                return px < py ? new Vector2(Math.Sign(center.x - o.center.x), 0f) : new Vector2(0f, Math.Sign(center.y - o.center.y));
            }
            if (!circle) return -o.Away(this);
            Vector2 q = o.circle ? o.center : new Vector2(Mathf.Clamp(center.x, o.center.x - o.half.x, o.center.x + o.half.x), Mathf.Clamp(center.y, o.center.y - o.half.y, o.center.y + o.half.y));
            return (center - q).normalized;
        }

        public float MinX => center.x - (circle ? radius : half.x);
        public float MaxX => center.x + (circle ? radius : half.x);

        public bool Contains(Vector2 p)
        {
            if (circle) return (p - center).sqrMagnitude <= radius * radius;
            return Math.Abs(p.x - center.x) <= half.x && Math.Abs(p.y - center.y) <= half.y;
        }

        public bool OverlapsCircle(Vector2 c, float r)
        {
            if (circle) return (c - center).sqrMagnitude < (r + radius) * (r + radius);
            Vector2 q = new Vector2(Mathf.Clamp(c.x, center.x - half.x, center.x + half.x), Mathf.Clamp(c.y, center.y - half.y, center.y + half.y));
            return (c - q).sqrMagnitude < r * r || (r == 0f && Contains(c));
        }

        public bool Overlaps(Shape2D o)
        {
            if (o.circle) return OverlapsCircle(o.center, o.radius);
            if (circle) return o.OverlapsCircle(center, radius);
            return Math.Abs(center.x - o.center.x) < half.x + o.half.x && Math.Abs(center.y - o.center.y) < half.y + o.half.y;
        }

        // Ray from origin along unit dir; a ray starting inside hits at distance 0.
        public bool Raycast(Vector2 o, Vector2 d, float maxDist, out float dist, out Vector2 normal)
        {
            dist = 0f;
            normal = -d;
            if (Contains(o)) return true;
            if (d == Vector2.zero) return false;
            if (circle)
            {
                Vector2 m = o - center;
                float b = Vector2.Dot(m, d), c = m.sqrMagnitude - radius * radius;
                float disc = b * b - c;
                if (b > 0f || disc < 0f) return false;
                dist = -b - (float)Math.Sqrt(disc);
                normal = (o + d * dist - center).normalized;
                return dist <= maxDist;
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = d[axis], lo = center[axis] - half[axis], hi = center[axis] + half[axis];
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = axis == 0 ? new Vector2(da > 0f ? -1f : 1f, 0f) : new Vector2(0f, da > 0f ? -1f : 1f);
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f || tmin > maxDist) return false;
            dist = tmin;
            return true;
        }
    }
}
