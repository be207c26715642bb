// Stand-in for the Unity engine's GameObject (not the real engine): components, active state cascading through the hierarchy, tags, layers, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        private string m_tag = "Untagged";

        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_name = name ?? string.Empty;
            m_transform = new Transform();
            m_transform.go = this;
            m_transform.awoken = true;
            components.Add(m_transform);
            Host.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.go.m_activeSelf) return false;
                return true;
            }
        }

        // Cascades: OnEnable/Awake or OnDisable (and coroutines stopped) for every object whose activeInHierarchy changes.
        public void SetActive(bool value)
        {
            if (m_activeSelf == value || destroyed) return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) Host.SetActiveTree(this, after);
        }

        public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return m_tag == tag; }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Awake runs at once if the object is active in the hierarchy (else at its first activation), then OnEnable; Start before its first Update.
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_transform;
            if (componentType == typeof(RectTransform)) return MakeRectTransform();
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            CreateSerializableFields(c);
            components.Add(c);
            componentsVersion++;
            if (activeInHierarchy) Host.Activate(c);
            return c;
        }

        // Swaps the plain Transform for a RectTransform that keeps its place, parent and children.
        private RectTransform MakeRectTransform()
        {
            RectTransform rt = m_transform as RectTransform;
            if (rt != null) return rt;
            Transform old = m_transform;
            rt = new RectTransform();
            rt.go = this;
            rt.awoken = true;
            rt.CopyTransformFrom(old);
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.children[old.m_parent.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform ch in rt.children) ch.m_parent = rt;
            components[components.IndexOf(old)] = rt;
            m_transform = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T && !c.destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        // Depth first, this object first; inactive objects only if includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in m_transform.children.ToArray())
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(includeInactive, list);
            return list.ToArray();
        }

        private void CollectInChildren<T>(bool includeInactive, List<T> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in m_transform.children.ToArray())
                child.gameObject.CollectInChildren(includeInactive, list);
        }

        // This object first, then its ancestors.
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // ---- object-pool calls the game makes on GameObjects (no pooling here) ----

        // An active copy placed at position/rotation (the prefab itself may be kept inactive).
        public GameObject Spawn(Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Instantiate(this, position, rotation);
            copy.SetActive(true);
            return copy;
        }

        // Back to the pool: inactive at once (as the pool leaves it), gone at the end of the frame.
        public void Recycle() { SetActive(false); Destroy(this); }

        // ---- messages ----

        // Calls methodName (public or private, searched up the class hierarchy) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour mb in Receivers(methodName))
            {
                if (mb.destroyed) continue;
                if (Messages.Send(mb, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        internal int componentsVersion;
        private Dictionary<string, KeyValuePair<int, MonoBehaviour[]>> receivers;

        // The scripts that have a method of that name, found again when the components change.
        private MonoBehaviour[] Receivers(string methodName)
        {
            if (receivers == null) receivers = new Dictionary<string, KeyValuePair<int, MonoBehaviour[]>>();
            KeyValuePair<int, MonoBehaviour[]> known;
            if (receivers.TryGetValue(methodName, out known) && known.Key == componentsVersion) return known.Value;
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (Component c in components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && Messages.HasMethod(mb.GetType(), methodName)) found.Add(mb);
            }
            MonoBehaviour[] all = found.ToArray();
            receivers[methodName] = new KeyValuePair<int, MonoBehaviour[]>(componentsVersion, all);
            return all;
        }

        // First active object with this name; "a/b" finds child b of an active object a ("/a/b": a must be at the root).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rootOnly = name.StartsWith("/");
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.destroyed || go.m_name != first || !go.activeInHierarchy) continue;
                if (rootOnly && go.m_transform.m_parent != null) continue;
                if (slash < 0) return go;
                Transform t = go.m_transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
