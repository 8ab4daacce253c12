// Stand-in for the game engine's object model: Object (fake null), GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal string objName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.go is GameObject g ? g.objName : objName;
            set { if (this is Component c && c.go is GameObject g) g.objName = value; else objName = value; }
        }

        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => EngineLoop.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);
        /// <summary>
        /// Unity applies DontDestroyOnLoad only to root GameObjects and only warns for a child.
        /// This stub instead marks the root of the target's hierarchy.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (target is Component c) target = c.go;
            if (target is GameObject g) g.transform.root.go.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, worldPositionStays, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, false, position, rotation);

        static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion rot) where T : Object
        {
            if (original is GameObject || original is Component)
            {
                var source = original is Component oc ? oc.go : (GameObject)(Object)original;
                var map = new Dictionary<Object, Object>();
                var g = EngineLoop.CloneTree(source, map);
                g.objName = source.objName + "(Clone)";
                var t = g.transform;
                if (parent is null || !worldStays && pos == null)
                {
                    t.Attach(parent);
                    if (parent is null) { t.localPosition = source.transform.position; t.localRotation = source.transform.rotation; }
                }
                else
                {
                    t.Attach(parent);
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
                if (pos is Vector3 p) { t.position = p; t.rotation = rot; }
                g.prefab = false;
                EngineLoop.RefreshTree(g);
                return (T)map[original];
            }
            // Unity copies a non-GameObject object such as a ScriptableObject through
            // serialization, which duplicates serialized lists and arrays. This shallow
            // MemberwiseClone shares every reference-type field with the original.
            var copy = (Object)((Object)original).MemberwiseClone();
            copy.id = ++nextId;
            copy.objName = original.objName + "(Clone)";
            return (T)copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in EngineLoop.FindAll(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray();
        /// <summary>
        /// sortMode is ignored, so FindObjectsSortMode.InstanceID gives no instance-ID ordering
        /// here, unlike Unity.
        /// </summary>
        public static Object[] FindObjectsByType(Type type, FindObjectsSortMode sortMode) => EngineLoop.FindAll(type).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true, awoken, onEnabled, started;
        public bool enabled
        {
            get => enabledSelf;
            set { if (enabledSelf == value) return; enabledSelf = value; EngineLoop.Refresh(this); }
        }
        public bool isActiveAndEnabled => onEnabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, prefab, keep;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { go = this });
            EngineLoop.objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parentT is null || transform.parentT.go.activeInHierarchy);
        internal bool InScene => !transform.root.go.prefab && !destroyed;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            EngineLoop.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform)) transform.SwapFor((Transform)Activator.CreateInstance(type, true));
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b)
            {
                EngineLoop.behaviours.Add(b);
                EngineLoop.Refresh(b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (var c in g.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var child in g.transform.children) Collect(child.go, includeInactive, list);
        }
        /// <summary>
        /// Unity's GetComponentInParent skips inactive GameObjects by default. This stub walks
        /// every ancestor, whatever its active state.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
            {
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (var g in EngineLoop.objects)
            {
                if (!g.InScene || !g.activeInHierarchy) continue;
                var path = PathOf(g.transform);
                if (name.Contains("/") ? path == name.TrimStart('/') || name[0] != '/' && path.EndsWith("/" + name) : g.objName == name) return g;
            }
            return null;
        }
        static string PathOf(Transform t) => t.parentT is null ? t.go.objName : PathOf(t.parentT) + "/" + t.go.objName;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
