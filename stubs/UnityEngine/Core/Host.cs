// Stand-in for the Unity engine's player loop (not the real engine): Host.Step runs one frame (Start, FixedUpdate + physics, Update, animation events, coroutines, Invoke, LateUpdate, end of frame, destroys); Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal enum Phase { None, Start, FixedUpdate, FixedCoroutines, Physics, Update, Coroutines, Invokes, LateUpdate, EndOfFrame, Destroy }

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double next;
            internal float rate;
            internal bool cancelled;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal sealed class ClipEvent
        {
            internal Animator animator;
            internal AnimationEvent evt;
            internal float played;
        }
        internal static readonly List<ClipEvent> clipEvents = new List<ClipEvent>();

        internal static bool inFrame, inFixedStep;
        internal static Phase phase;
        internal static int frameCount, fixedCount;
        internal static double time, unscaledTime, fixedAccum;

        // Exceptions thrown by game code that the loop called (the engine logs them and goes on); also written to stderr.
        public static readonly List<Exception> Errors = new List<Exception>();

        // ---- frame loop ----

        public static void Step(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        public static void Step()
        {
            if (inFrame) throw new InvalidOperationException("Host.Step called from inside a frame");
            inFrame = true;
            frameCount++;
            try
            {
                phase = Phase.Start;
                RunStarts();
                // Fixed steps of Time.fixedDeltaTime game time: one a frame at timeScale 1, none while paused.
                fixedAccum += Time.fixedDeltaTime * Time.timeScale;
                while (Time.fixedDeltaTime > 0f && fixedAccum >= Time.fixedDeltaTime * (1.0 - 1e-6))
                {
                    fixedAccum -= Time.fixedDeltaTime;
                    FixedStep();
                }
                phase = Phase.Update;
                RunStarts();
                CallAll("Update");
                RunClipEvents();
                phase = Phase.Coroutines;
                RunCoroutines();
                phase = Phase.Invokes;
                RunInvokes();
                phase = Phase.LateUpdate;
                CallAll("LateUpdate");
                phase = Phase.EndOfFrame;
                RunCoroutines();
                phase = Phase.Destroy;
                RunDestroys();
                coroutines.RemoveAll(c => c.done);
                invokes.RemoveAll(e => e.cancelled);
                Input.EndFrame();
                time += Time.fixedDeltaTime * Time.timeScale;
                unscaledTime += Time.fixedDeltaTime;
            }
            finally
            {
                inFrame = false;
                inFixedStep = false;
                phase = Phase.None;
            }
        }

        private static void FixedStep()
        {
            fixedCount++;
            inFixedStep = true;
            phase = Phase.FixedUpdate;
            CallAll("FixedUpdate");
            phase = Phase.FixedCoroutines;
            RunCoroutines();
            phase = Phase.Physics;
            try { Physics2D.Simulate(Time.fixedDeltaTime); }
            catch (Exception e) { Report(e); }
            inFixedStep = false;
        }

        // Destroys every object (without callbacks) and resets time, input, resources and the scene name.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            pendingStarts.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            clipEvents.Clear();
            Collider2D.made.Clear();
            frameCount = 0;
            fixedCount = 0;
            time = unscaledTime = fixedAccum = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            inFrame = inFixedStep = false;
            phase = Phase.None;
            Input.Reset();
            Resources.Reset();
            SceneManagement.SceneManager.lastLoadedScene = null;
            Errors.Clear();
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        private static void CallAll(string message)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || !mb.started || !mb.m_enabled || mb.destroyed) continue;
                    if (!go.activeInHierarchy) break;
                    MethodInfo m = Messages.Find0(mb.GetType(), message);
                    if (m != null) Messages.Invoke(m, mb, null);
                }
            }
        }

        private static void RunStarts()
        {
            if (pendingStarts.Count == 0) return;
            MonoBehaviour[] batch = pendingStarts.ToArray();
            pendingStarts.Clear();
            foreach (MonoBehaviour mb in batch)
            {
                if (mb.destroyed) continue;
                if (!mb.isActiveAndEnabled) { pendingStarts.Add(mb); continue; }
                mb.started = true;
                IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(mb, routine, null);
            }
        }

        private static void RunDestroys()
        {
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                Object o = pendingDestroys[i];
                o.destroyQueued = false;
                Object.DestroyImmediate(o);
            }
            pendingDestroys.Clear();
            if (timedDestroys.Count > 0)
            {
                KeyValuePair<Object, double>[] all = timedDestroys.ToArray();
                timedDestroys.Clear();
                foreach (KeyValuePair<Object, double> d in all)
                {
                    if (time >= d.Value - 1e-5) Object.DestroyImmediate(d.Key);
                    else timedDestroys.Add(d);
                }
            }
            objects.RemoveAll(g => g.destroyed);
        }

        // ---- lifecycle ----

        // The component's GameObject became active in the hierarchy (or it was added to an active one).
        internal static void Activate(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, "Awake");
                if (c.destroyed || !c.go.activeInHierarchy) return;
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.m_enabled) Messages.Call(c, "OnEnable");
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.started && !mb.startQueued && !mb.destroyed)
            {
                mb.startQueued = true;
                pendingStarts.Add(mb);
            }
        }

        internal static void Deactivate(Component c)
        {
            if (c.destroyed || !c.awoken) return;
            Behaviour b = c as Behaviour;
            if (b != null && b.m_enabled) Messages.Call(c, "OnDisable");
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) StopCoroutines(mb, co => true);
        }

        // g's activeInHierarchy changed to active: apply to it and to the descendants whose own activeSelf is on.
        internal static void SetActiveTree(GameObject g, bool active)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (g.destroyed || g.activeInHierarchy != active) return;
                if (active) Activate(c); else Deactivate(c);
            }
            foreach (Transform child in g.transform.children.ToArray())
                if (!child.destroyed && child.go.m_activeSelf) SetActiveTree(child.go, active);
        }

        private static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform child in g.transform.children) Collect(child.go, into);
        }

        // OnDisable (if active) then OnDestroy on every script of the object and its children; then they all compare equal to null.
        internal static void DestroyGameObject(GameObject g)
        {
            if (g.dying) return;
            List<GameObject> tree = new List<GameObject>();
            Collect(g, tree);
            bool[] active = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) { tree[i].dying = true; active[i] = tree[i].activeInHierarchy; }
            for (int i = 0; i < tree.Count; i++)
            {
                if (!active[i]) continue;
                foreach (Component c in tree[i].components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.awoken && b.m_enabled && !b.destroyed) Messages.Call(b, "OnDisable");
                }
            }
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c.awoken && !c.destroyed) Messages.Call(c, "OnDestroy");
            Transform p = g.transform.m_parent;
            if ((object)p != null) p.children.Remove(g.transform);
            g.transform.m_parent = null;
            foreach (GameObject go in tree)
            {
                go.destroyed = true;
                foreach (Component c in go.components) Forget(c);
            }
            if (!inFrame) objects.RemoveAll(x => x.destroyed);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead."); return; }
            if (c.dying) return;
            c.dying = true;
            Behaviour b = c as Behaviour;
            if (b != null && b.awoken && b.m_enabled && c.go.activeInHierarchy) Messages.Call(c, "OnDisable");
            if (c.awoken) Messages.Call(c, "OnDestroy");
            c.go.components.Remove(c);
            c.go.componentsVersion++;
            Forget(c);
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb, co => true);
            CancelInvokes(mb, null);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null"); return null; }
            if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        // Runs the routine to its next yield and records what it waits for.
        private static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.done) return;
                if (co.owner.destroyed) { Stop(co); return; }
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Report(e); more = false; }
                if (co.done) return;
                if (!more) { Finish(co); return; }
                object y = co.routine.Current;
                co.readyFrame = frameCount + 1;
                if (y == null) { co.wait = Coroutine.Wait.Frame; return; }
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) { co.wait = Coroutine.Wait.Seconds; co.readyTime = time + ws.seconds; return; }
                if (y is WaitForFixedUpdate)
                {
                    co.wait = Coroutine.Wait.Fixed;
                    co.readyFixed = phase == Phase.FixedUpdate ? fixedCount : fixedCount + 1;
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    co.wait = Coroutine.Wait.EndOfFrame;
                    if (inFrame && phase < Phase.EndOfFrame) co.readyFrame = frameCount;
                    return;
                }
                WWW www = y as WWW;
                if (www != null) { co.wait = Coroutine.Wait.Www; co.www = www; return; }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    Coroutine child = new Coroutine { owner = co.owner, routine = nested, nested = true, parent = co };
                    coroutines.Add(child);
                    co.child = child;
                    co.wait = Coroutine.Wait.Child;
                    Advance(child); // if it ends at once, Finish resumes this one
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.done) continue;
                    other.parent = co;
                    co.child = other;
                    co.wait = Coroutine.Wait.Child;
                    return;
                }
                co.wait = Coroutine.Wait.Frame;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            Coroutine p = co.parent;
            if (p != null && !p.done && p.wait == Coroutine.Wait.Child && p.child == co)
            {
                p.child = null;
                Advance(p);
            }
        }

        private static void Stop(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            if (co.child != null && co.child.nested) Stop(co.child);
            Coroutine p = co.parent;
            if (p != null && !p.done && p.wait == Coroutine.Wait.Child && p.child == co)
            {
                p.child = null;
                p.wait = Coroutine.Wait.Frame;
                p.readyFrame = frameCount + 1;
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && ReferenceEquals(co.owner, mb) && which(co)) Stop(co);
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case Coroutine.Wait.Frame: return phase == Phase.Coroutines && frameCount >= co.readyFrame;
                case Coroutine.Wait.Seconds: return phase == Phase.Coroutines && frameCount >= co.readyFrame && time >= co.readyTime - 1e-5;
                case Coroutine.Wait.Www: return phase == Phase.Coroutines && frameCount >= co.readyFrame && co.www.isDone;
                case Coroutine.Wait.Fixed: return phase == Phase.FixedCoroutines && fixedCount >= co.readyFixed;
                case Coroutine.Wait.EndOfFrame: return phase == Phase.EndOfFrame && frameCount >= co.readyFrame;
                default: return false;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { Stop(co); continue; }
                if (Ready(co)) Advance(co);
            }
        }

        // ---- animation events ----

        internal static void PlayClip(Animator animator)
        {
            clipEvents.RemoveAll(e => ReferenceEquals(e.animator, animator));
            RuntimeAnimatorController controller = animator.runtimeAnimatorController;
            if (controller == null) return;
            foreach (AnimationClip clip in controller.animationClips)
                if (clip.name == animator.state)
                    foreach (AnimationEvent evt in clip.events)
                        clipEvents.Add(new ClipEvent { animator = animator, evt = evt });
        }

        // Each frame the playing clips advance (in unscaled time, after Update); an event whose time is reached is called.
        private static void RunClipEvents()
        {
            foreach (ClipEvent e in clipEvents.ToArray())
            {
                // Events advance here even while Time.timeScale is 0, unlike Unity's Animator in
                // its default Normal update mode, whose events follow scaled time. Each event also
                // fires once per PlayClip and is then removed, where a looping clip in Unity fires
                // it again on every loop.
                e.played += Time.unscaledDeltaTime;
                if (e.played < e.evt.time - 1e-5f) continue;
                clipEvents.Remove(e);
                if (e.animator != null && e.animator.gameObject.activeInHierarchy)
                    e.animator.gameObject.SendMessage(e.evt.functionName);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string methodName, float delay, float rate)
        {
            MethodInfo m = Messages.Find0(mb.GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = mb, name = methodName, method = m, next = time + delay, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string methodName)
        {
            foreach (InvokeEntry e in invokes)
                if (ReferenceEquals(e.owner, mb) && (methodName == null || e.name == methodName)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour mb, string methodName)
        {
            foreach (InvokeEntry e in invokes)
                if (!e.cancelled && ReferenceEquals(e.owner, mb) && (methodName == null || e.name == methodName)) return true;
            return false;
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                while (!e.cancelled && time >= e.next - 1e-5)
                {
                    if (e.owner.destroyed) { e.cancelled = true; break; }
                    if (e.rate > 0f) e.next += e.rate; else e.cancelled = true;
                    Messages.Invoke(e.method, e.owner, null);
                }
            }
        }
    }

    // Finds message methods (Awake, Update, OnTriggerEnter2D, Invoke targets, ...) by name, public or private, most-derived first.
    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> zeroArg = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find0(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (zeroArg.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0) { found = m; break; }
            zeroArg[key] = found;
            return found;
        }

        private static readonly Dictionary<(Type, string), bool> named = new Dictionary<(Type, string), bool>();

        // Whether the class (below MonoBehaviour) has any method of that name.
        internal static bool HasMethod(Type type, string name)
        {
            bool has;
            if (named.TryGetValue((type, name), out has)) return has;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && !has; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name) { has = true; break; }
            named[(type, name)] = has;
            return has;
        }

        private static readonly Dictionary<(Type, string, Type), MethodInfo> sendTargets = new Dictionary<(Type, string, Type), MethodInfo>();

        // A one-parameter overload that takes value if there is one, else a parameterless one (looked up once per type).
        internal static MethodInfo FindForSend(Type type, string name, object value)
        {
            var key = (type, name, value == null ? null : value.GetType());
            MethodInfo found;
            if (!sendTargets.TryGetValue(key, out found))
                sendTargets[key] = found = FindForSendUncached(type, name, value);
            return found;
        }

        private static MethodInfo FindForSendUncached(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) none = none ?? m;
                    else if (ps.Length == 1 && one == null)
                    {
                        Type pt = ps[0].ParameterType;
                        if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) one = m;
                    }
                }
                if (value != null && one != null) return one;
                if (none != null) return none;
                if (one != null) return one;
            }
            return null;
        }

        internal static object Call(Component c, string name)
        {
            if (c is Collider2D col && name == "OnDisable") Physics2D.ColliderGone(col);
            if (!(c is MonoBehaviour)) return null;
            MethodInfo m = Find0(c.GetType(), name);
            return m == null ? null : Invoke(m, c, null);
        }

        internal static bool Send(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindForSend(mb.GetType(), name, value);
            if (m == null) return false;
            Invoke(m, mb, m.GetParameters().Length == 1 ? new object[] { value } : null);
            return true;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Host.Report(e); return null; }
        }
    }

    // Game time advances by fixedDeltaTime * timeScale each frame; the unscaled clocks by fixedDeltaTime (not the wall clock).
    public static class Time
    {
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return Host.inFixedStep ? fixedDeltaTime : fixedDeltaTime * timeScale; } }
        public static float time { get { return (float)Host.time; } }
        public static float unscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float unscaledTime { get { return (float)Host.unscaledTime; } }
        public static float realtimeSinceStartup { get { return (float)Host.unscaledTime; } }
        public static int frameCount { get { return Host.frameCount; } }
    }
}
