// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class Object
    {
        static int nextId;
        readonly int instanceId = --nextId;
        string objName = "";
        internal bool destroyed, destroyPending;

        public string name
        {
            get { var c = this as Component; return c != null && c.gameObject != null ? c.gameObject.name : objName; }
            set { var c = this as Component; if (c != null && c.gameObject != null) c.gameObject.name = value; else objName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (other as Object);
        }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { EngineHost.DestroyLater(obj); }
        public static void Destroy(Object obj, float t) { EngineHost.DestroyLater(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Object copy = original.CloneObject();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        internal virtual void OnDestroyed() { }
        internal virtual Object CloneObject() { throw new NotSupportedException("Instantiate is not supported for " + GetType().Name); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            foreach (var o in EngineHost.FindAll(typeof(T), includeInactive)) return (T)o;
            return null;
        }
        public static Object FindObjectOfType(Type type) { foreach (var o in EngineHost.FindAll(type, false)) return o; return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in EngineHost.FindAll(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(EngineHost.FindAll(type, false)).ToArray(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Call(so, Messages.For(type).Awake);
            Messages.Call(so, Messages.For(type).OnEnable);
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject constructing;
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        public GameObject(string name)
        {
            this.name = name;
            var prev = constructing;
            constructing = this;
            try { transform = new Transform(); }
            finally { constructing = prev; }
            components.Add(transform);
            EngineHost.gameObjects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) if (!t.gameObject.activeSelfFlag) return false;
                return !destroyed;
            }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) EngineHost.PropagateActive(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (destroyed || type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform))
            {
                Debug.LogError("AddComponent failed for type " + type + " on '" + name + "'");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var prev = constructing;
            constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { constructing = prev; }
            c.gameObject = this;
            components.Add(c);
            c.OnAttach();
            var mb = c as MonoBehaviour;
            if (mb != null) EngineHost.behaviours.Add(mb);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in components) if (c is T t) results.Add(t); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(transform, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(transform, includeInactive, l, false);
            return l.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(transform, includeInactive, results, false);
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> l, bool first)
        {
            if (includeInactive || t.gameObject.activeInHierarchy)
                foreach (var c in t.gameObject.components) { if (c is T x) { l.Add(x); if (first) return; } }
            foreach (var ch in t.children.ToArray()) { Collect(ch, includeInactive, l, first); if (first && l.Count > 0) return; }
        }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T x) return x;
            return default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T x) l.Add(x);
            return l.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.gameObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (go.name == name) return go;
                if (!name.Contains("/")) continue;
                string path = PathOf(go);
                if (path == name.TrimStart('/') || (!name.StartsWith("/") && path.EndsWith("/" + name, StringComparison.Ordinal))) return go;
            }
            return null;
        }
        static string PathOf(GameObject go) { return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name; }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineHost.gameObjects) if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in EngineHost.gameObjects) if (go.activeInHierarchy && go.tag == tag) l.Add(go);
            return l.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var mesh = Primitives.Build(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            go.AddComponent<MeshCollider>().sharedMesh = mesh;
            return go;
        }
    }

    public class Component : Object
    {
        GameObject go;
        protected Component() { go = GameObject.constructing; }
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform => go != null ? go.transform : null;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.tag == t; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return go.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return go.GetComponentInParent<T>(includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }

        // Engine hooks: registration when attached/removed, activation in an active hierarchy.
        internal virtual void OnAttach() { }
        internal virtual void OnDetach() { }
        internal virtual void Activate() { }
        internal virtual void Deactivate() { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject != null && gameObject.activeInHierarchy && !destroyed)
                {
                    if (value) Activate(); else Deactivate();
                }
            }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy;
    }
}
