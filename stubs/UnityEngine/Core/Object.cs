// Stand-in for the Unity engine's Object (not the real engine): names, ids, destroyed-equals-null, Destroy at end of frame, Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum Space { World, Self }

    public class Object
    {
        private static int nextId;
        private int id = ++nextId;
        internal string m_name = string.Empty;
        internal bool destroyed;
        internal bool destroyQueued;
        internal bool dying;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? string.Empty; }

        public int GetInstanceID() { return id; }

        // A destroyed object compares equal to null, as in the engine.
        private static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            Object o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode() { return id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Destroy ----

        // Takes effect at the end of the current frame (after t seconds of game time if t > 0); right away if no frame is running.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f) { Host.timedDestroys.Add(new KeyValuePair<Object, double>(obj, Host.time + t)); return; }
            // Unity defers Destroy to the end of the frame even when it is called outside the game
            // loop; this stub destroys at once when no frame is running, so code after the call
            // already sees the object equal to null.
            if (!Host.inFrame) { DestroyImmediate(obj); return; }
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            Host.pendingDestroys.Add(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null) Host.DestroyGameObject(go);
            else if (c != null) Host.DestroyComponent(c);
            else obj.destroyed = true;
        }

        // ---- Find ----

        // Live components of type T on GameObjects active in the hierarchy (disabled components included), or the active GameObjects themselves.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in FindObjectsOfType(typeof(T))) found.Add((T)o);
            return found.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            // Only GameObjects in the host's list and their components are searched, so other
            // loaded objects, such as ScriptableObject instances, never appear here, though Unity
            // returns them.
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Clone(original, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, default(Vector3), default(Quaternion));
        }

        // Other assets (materials, ...) get a shallow copy with its own id.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.destroyQueued = false;
            copy.dying = false;
            return copy;
        }

        private static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null)
            {
                Object copy = original.CloneAsset();
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            if (srcGo == null) srcGo = srcComp.gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            List<KeyValuePair<GameObject, GameObject>> gos = new List<KeyValuePair<GameObject, GameObject>>();
            GameObject root = CloneTree(srcGo, null, map, pairs, gos);
            root.name = srcGo.name + "(Clone)";
            Transform rt = root.transform, st = srcGo.transform;
            rt.m_localPosition = placed ? position : st.position;
            rt.m_localRotation = placed ? rotation : st.rotation;
            rt.m_localScale = st.localScale;

            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            // Built inactive so that nothing woke early; now take the originals' active flags and wake what is active.
            foreach (KeyValuePair<GameObject, GameObject> g in gos) g.Value.m_activeSelf = g.Key.m_activeSelf;
            if (root.activeInHierarchy) Host.SetActiveTree(root, true);

            return srcComp != null ? map[srcComp] : root;
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs, List<KeyValuePair<GameObject, GameObject>> gos)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_activeSelf = false;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
            dst.transform.CopyTransformFrom(src.transform);
            if (parent != null) dst.transform.AttachTo(parent);
            map[src] = dst;
            map[src.transform] = dst.transform;
            gos.Add(new KeyValuePair<GameObject, GameObject>(src, dst));
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = dst.AddComponent(c.GetType());
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)copy).m_enabled = b.m_enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.children.ToArray())
                CloneTree(child.gameObject, dst.transform, map, pairs, gos);
            return dst;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        // A class of the game's marked [Serializable] (not an engine object): the serializer never leaves such a field null, and copies its value.
        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
        }

        // AddComponent: each null public field of such a class gets a new instance, as the serializer makes one.
        internal static void CreateSerializableFields(Component c)
        {
            for (Type t = c.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (!IsNotSerialized(f) && f.GetValue(c) == null && IsSerializableClass(f.FieldType))
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
        }

#pragma warning disable SYSLIB0050
        private static bool IsNotSerialized(FieldInfo f) { return (f.Attributes & FieldAttributes.NotSerialized) != 0; } // [NonSerialized]
#pragma warning restore SYSLIB0050

        // Shallow copy of every instance field; references into the copied hierarchy point at the copies.
        // Arrays and List<> get new collections, values of [Serializable] classes new copies; other mutable objects keep the copy's own fresh value when its constructor made one.
        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            // Private fields are copied too, including ones without [SerializeField], whereas
            // Unity's Instantiate copies only serialized fields and leaves the rest at the values
            // the new component's own initializers gave them.
            for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsNotSerialized(f)) continue;
                    object v = f.GetValue(src);
                    object fresh = f.GetValue(dst);
                    f.SetValue(dst, Remap(v, fresh, map));
                }
            }
        }

        private static object Remap(object v, object fresh, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            Object o = v as Object;
            if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is string || v.GetType().IsValueType) return v;
            Array a = v as Array;
            if (a != null)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), null, map), i);
                return copy;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) copy.Add(Remap(e, null, map));
                return copy;
            }
            if (IsSerializableClass(vt))
            {
                object copy = Activator.CreateInstance(vt);
                CopyFields(v, copy, map);
                return copy;
            }
            if (v is Delegate) return fresh;
            return fresh ?? v;
        }
    }
}
