// Stand-in for the Unity engine's 2D physics (not the real engine): queries against box/circle colliders, and a step that
// moves rigidbodies (a dynamic body stops at solid colliders that have no rigidbody or a kinematic one, and slides along
// them) and raises trigger/collision enter/stay/exit messages (no rigidbody required).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;

        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>
    /// Collision2D here carries only the two colliders, without the contact points or relative
    /// velocity that Unity's has.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider;      // the other object's collider
        public Collider2D otherCollider; // the receiving object's collider
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        struct Pair : IEquatable<Pair>
        {
            public Collider2D a, b;
            public Pair(Collider2D x, Collider2D y)
            {
                if (x.GetInstanceID() <= y.GetInstanceID()) { a = x; b = y; } else { a = y; b = x; }
            }
            public bool Equals(Pair o) => ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) * 31
                                                 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
        }

        // How far a body may sink into a solid (so it slides along one it touches), and how near a dynamic body must come
        // to a solid for the two to touch.
        internal const float Slop = 0.0001f, Skin = 0.01f;

        static readonly HashSet<Pair> ignored = new HashSet<Pair>();

        internal static bool Ignored(Collider2D a, Collider2D b) => ignored.Contains(new Pair(a, b));
        static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>(); // value: trigger contact

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ReferenceEquals(collider1, null) || ReferenceEquals(collider2, null)) return;
            if (ignore) ignored.Add(new Pair(collider1, collider2));
            else ignored.Remove(new Pair(collider1, collider2));
        }

        // Live, enabled colliders on active objects whose layer is in the mask, with their shapes.
        static List<(Collider2D col, Shape2D shape)> Live(int layerMask)
        {
            var list = new List<(Collider2D, Shape2D)>();
            foreach (Collider2D c in Collider2D.made)
            {
                if (c.destroyed || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.gameObject.activeInHierarchy) continue;
                if (c.TryShape(out Shape2D s)) list.Add((c, s));
            }
            return list;
        }

        // ---- Queries ----

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var (col, shape) in Live(layerMask))
            {
                if (shape.Raycast(origin, d, distance, out float dist, out Vector2 n))
                    hits.Add(new RaycastHit2D
                    {
                        collider = col, distance = dist, normal = n, point = origin + d * dist,
                        fraction = float.IsInfinity(distance) || distance == 0f ? 0f : dist / distance
                    });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
            return all.Length > 0 ? all[0] : default;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
            => Raycast(start, end - start, Vector2.Distance(start, end), layerMask);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var res = new List<Collider2D>();
            foreach (var (col, shape) in Live(layerMask))
                if (shape.OverlapsCircle(point, radius) || shape.Contains(point)) res.Add(col);
            return res.ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var res = new List<Collider2D>();
            foreach (var (col, shape) in Live(layerMask))
                if (shape.Contains(point)) res.Add(col);
            return res.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapPointAll(point, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        // ---- Simulation (called by Host once per fixed step) ----

        internal static void Simulate(float step)
        {
            Collider2D.made.RemoveAll(c => c.destroyed);
            // Only colliders with no rigidbody or a kinematic one are handed to Step as solids, so
            // two dynamic bodies pass through each other in this stub, while in Unity they
            // collide.
            var solids = Live(AllLayers).FindAll(e => !e.col.isTrigger && (e.col.attachedRigidbody == null || e.col.attachedRigidbody.isKinematic));
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb != null) rb.Step(step, solids);

            ignored.RemoveWhere(p => p.a == null || p.b == null);

            // Sweep along x over the live colliders to find overlapping pairs.
            var live = Live(AllLayers);
            var rbs = new Rigidbody2D[live.Count];
            for (int i = 0; i < live.Count; i++) rbs[i] = live[i].col.attachedRigidbody;
            var order = new int[live.Count];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (i, j) => live[i].shape.MinX.CompareTo(live[j].shape.MinX));

            var now = new Dictionary<Pair, bool>();
            for (int oi = 0; oi < order.Length; oi++)
            {
                var (ca, sa) = live[order[oi]];
                float maxX = sa.MaxX + Skin;
                for (int oj = oi + 1; oj < order.Length; oj++)
                {
                    var (cb, sb) = live[order[oj]];
                    if (sb.MinX >= maxX) break;
                    if (ReferenceEquals(ca.gameObject, cb.gameObject)) continue;
                    Rigidbody2D ra = rbs[order[oi]], rb = rbs[order[oj]];
                    if (!ReferenceEquals(ra, null) && ReferenceEquals(ra, rb)) continue; // parts of one body
                    var pair = new Pair(ca, cb);
                    // A dynamic body and a solid touch when they are within Skin of each other, as a body stopped at a solid is.
                    bool skin = !ca.isTrigger && !cb.isTrigger && (ra != null && !ra.isKinematic || rb != null && !rb.isKinematic);
                    // Pairs raise trigger and collision messages even when neither collider has a
                    // rigidbody, or when both bodies are kinematic. In Unity at least one of the
                    // two needs a Rigidbody2D, and by default a kinematic body gets collision
                    // messages only against dynamic ones.
                    if (ignored.Contains(pair) || !(skin ? sa.Grown(Skin) : sa).Overlaps(sb)) continue;
                    now[pair] = ca.isTrigger || cb.isTrigger;
                }
            }

            var old = touching;
            touching = now;
            foreach (var kv in new List<KeyValuePair<Pair, bool>>(now))
            {
                if (!touching.ContainsKey(kv.Key)) continue; // dropped by ColliderGone meanwhile
                bool was = old.TryGetValue(kv.Key, out bool oldTrigger);
                if (was && oldTrigger != kv.Value) { Raise(kv.Key, oldTrigger, "Exit"); was = false; }
                Raise(kv.Key, kv.Value, was ? "Stay" : "Enter");
            }
            foreach (var kv in old)
                if (!now.ContainsKey(kv.Key)) Raise(kv.Key, kv.Value, "Exit");
        }

        // Hook for the object code: a collider is about to be destroyed or disabled, so its contacts end now
        // (while it is still alive); otherwise the next Simulate raises the exits.
        internal static void ColliderGone(Collider2D c)
        {
            var gone = new List<KeyValuePair<Pair, bool>>();
            foreach (var kv in touching)
                if (ReferenceEquals(kv.Key.a, c) || ReferenceEquals(kv.Key.b, c)) gone.Add(kv);
            foreach (var kv in gone)
            {
                touching.Remove(kv.Key);
                Raise(kv.Key, kv.Value, "Exit");
            }
        }

        static void Raise(Pair p, bool trigger, string phase)
        {
            Send(p.a, p.b, trigger, phase);
            Send(p.b, p.a, trigger, phase);
        }

        static readonly Dictionary<string, string> triggerNames = new Dictionary<string, string>(), collisionNames = new Dictionary<string, string>();

        static string MessageName(bool trigger, string phase)
        {
            Dictionary<string, string> names = trigger ? triggerNames : collisionNames;
            string name;
            if (!names.TryGetValue(phase, out name))
                names[phase] = name = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            return name;
        }

        // Tells the receiver's object (and its rigidbody's object, if another one) about contact with other.
        static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            if (go == null || !go.activeInHierarchy) return;
            string name = MessageName(trigger, phase);
            object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self };
            Rigidbody2D rb = self.attachedRigidbody;
            go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
