// Stand-in for the game engine's player loop: the frame driver, lifecycle messages, cloning, destroys, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<Type> core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>
        /// One call is one frame, with fixedDeltaTime set to the same step and fixedTime kept equal
        /// to time, and FixedUpdate runs exactly once in it. Unity's loop runs FixedUpdate zero or
        /// more times per frame on its own fixed step.
        /// </summary>
        public static void Tick(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = Time.fixedDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.fixedTime = Time.time;
            Time.frameCount++;
            UnityEngine.Networking.NetworkBehaviour.DeliverPendingRpcs();
            var list = behaviours.ToArray();
            foreach (var b in list)
            {
                if (!b.onEnabled || b.started || b.destroyed) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            Each(list, "FixedUpdate");
            Physics.StepTriggers();
            Each(list, "Update");
            StepCoroutines();
            Each(list, "LateUpdate");
            GUI.Drawn.Clear();
            // OnGUI runs once per tick here, while Unity calls it several times per frame, once
            // for each GUI event such as layout and repaint.
            Each(list, "OnGUI");
            foreach (var d in destroys.ToArray())
            {
                if (d.at > Time.time) continue;
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.InScene && g.transform.parentT is null) DestroyNow(g);
            destroys.Clear(); coroutines.Clear(); Errors.Clear();
            Time.time = Time.fixedTime = 0; Time.frameCount = 0;
            Input.Reset();
            GUI.Reset();
        }

        public static void MarkAsPrefab(GameObject go)
        {
            go.transform.Attach(null);
            go.prefab = true;
            RefreshTree(go);
        }

        public static GameObject InstantiateAsPrefab(GameObject original)
        {
            var g = CloneTree(original, new Dictionary<Object, Object>());
            g.objName = original.objName;
            return g;
        }

        public static void UnloadScene()
        {
            foreach (var g in objects.ToArray()) if (g.InScene && g.transform.parentT is null && !g.keep) DestroyNow(g);
        }

        static void Each(Behaviour[] list, string message)
        {
            foreach (var b in list) if (b.onEnabled && b.started && !b.destroyed) Send(b, message);
        }

        static MethodInfo Find(Type type, string name, Type[] args)
        {
            var key = (type, name);
            if (messages.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && !core.Contains(t); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            return messages[key] = m;
        }

        internal static object Send(object c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length == 0 ? Type.EmptyTypes : new[] { typeof(Collider) });
            if (m == null) return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken && b.go.InScene && b.go.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
            }
            bool want = b.awoken && b.enabledSelf && b.go.InScene && b.go.activeInHierarchy;
            if (want == b.onEnabled) return;
            b.onEnabled = want;
            Send(b, want ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshTree(GameObject g)
        {
            var list = new List<Behaviour>();
            Gather(g, list);
            foreach (var b in list) Refresh(b);
        }

        static void Gather(GameObject g, List<Behaviour> list)
        {
            foreach (var c in g.components) if (c is Behaviour b) list.Add(b);
            foreach (var t in g.transform.children.ToArray()) Gather(t.go, list);
        }

        internal static List<Object> FindAll(Type type)
        {
            var found = new List<Object>();
            foreach (var g in objects)
            {
                if (!g.InScene || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (var c in g.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            return found;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!(obj is null)) destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                var list = new List<Behaviour>();
                Gather(g, list);
                foreach (var b in list) if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
                foreach (var b in list) if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
                g.transform.Attach(null);
                Kill(g);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform component does nothing here, and nothing is logged. Unity
                // logs an error and keeps the component.
                if (c is Transform) return;
                if (c is Behaviour b)
                {
                    if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
                    if (b.awoken) Send(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (var t in g.transform.children.ToArray()) Kill(t.go);
            foreach (var c in g.components) { c.destroyed = true; if (c is Behaviour b) behaviours.Remove(b); }
            g.destroyed = true;
            objects.Remove(g);
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var root = CloneObject(source, null, map);
            foreach (var kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
            return root;
        }

        static GameObject CloneObject(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.objName) { prefab = parent is null, activeSelfFlag = s.activeSelfFlag, tag = s.tag, layer = s.layer };
            if (s.transform.GetType() != typeof(Transform)) g.AddComponent(s.transform.GetType());
            var t = g.transform; var st = s.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            t.Attach(parent);
            map[s] = g; map[st] = t;
            foreach (var sc in s.components)
            {
                if (sc is Transform) continue;
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.go = g;
                g.components.Add(c);
                if (c is Behaviour b) { b.enabledSelf = ((Behaviour)sc).enabledSelf; behaviours.Add(b); }
                map[sc] = c;
            }
            foreach (var child in st.children) CloneObject(child.go, t, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // Every instance field of the component's own classes is copied, private ones
            // included. It is skipped only if it is NonSerialized, a delegate, a UnityEvent or a
            // generic collection other than List. Unity's Instantiate copies only serialized
            // fields.
            for (var t = from.GetType(); t != null && !core.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(ft) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(ft)) continue;
                    if (ft.IsGenericType && ft.Namespace == "System.Collections.Generic" && ft.GetGenericTypeDefinition() != typeof(List<>)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) copy.Add(Remap(x, map));
                return copy;
            }
            // Any other reference, such as an instance of a plain class, is returned as it is, so
            // the original and the clone share the same object. Unity's Instantiate gives the
            // clone its own copy of serializable class fields.
            return v;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Errors.Add(e); Debug.LogException(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // Any yielded value that is not an IEnumerator waits exactly one frame here, apart
                // from the added wait of WaitForSeconds. That includes a Coroutine returned by
                // StartCoroutine, which in Unity makes the caller wait until that coroutine has
                // finished.
                co.resumeFrame = Time.frameCount + 1;
                co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
                return;
            }
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) co.done = true;
                if (co.done || Time.frameCount < co.resumeFrame || Time.time < co.resumeAt) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal float resumeAt;
    }

    public static class Time
    {
        public static float deltaTime, fixedDeltaTime = 1f / 60f, time, fixedTime;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        // Like a collapsed console: the first of each kind in full, later repeats are not printed again.
        private static readonly HashSet<string> s_loggedExceptions = new HashSet<string>();
        public static void LogException(Exception e)
        {
            if (s_loggedExceptions.Add(e.GetType() + e.StackTrace))
                Console.WriteLine("[Exception] " + e);
        }
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }
}
