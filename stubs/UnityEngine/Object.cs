// Stand-in for the Unity engine: objects, components, transforms and the frame loop that calls
// the scripts as Unity would. It renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return o is Object other ? this == other : false; }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Destroyed at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null) Engine.DestroyNow(obj);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject go = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone = Engine.Clone(go, map);
            if (parent != null) clone.transform.SetParent(parent, false);
            Engine.Wake(clone);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original, null);
            Transform t = (clone as GameObject ?? (clone as Component).gameObject).transform;
            t.localPosition = position;
            t.localRotation = rotation;
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal Transform _transform;
        internal List<Component> components = new List<Component>();
        /// <summary>Stand-in only: a prefab template runs nothing itself; its clones do.</summary>
        public bool template;
        public string tag = "Untagged";

        /// <summary>
        /// Unity's GameObject constructor takes component types after the name; this stub takes a
        /// parent and a template flag instead.
        /// </summary>
        public GameObject(string name = "GameObject", Transform parent = null, bool template = false)
        {
            this.name = name;
            this.template = template;
            _transform = new Transform();
            _transform._gameObject = this;
            if (parent != null) _transform.SetParent(parent, false);
        }

        public Transform transform { get { return _transform; } }

        internal bool IsTemplate()
        {
            for (Transform t = _transform; t != null; t = t._parent)
                if (t._gameObject.template) return true;
            return false;
        }

        internal IEnumerable<Component> All()
        {
            yield return _transform;
            foreach (var c in components.ToList()) yield return c;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // A UI graphic's object has a RectTransform, as in Unity.
            if (typeof(UI.Graphic).IsAssignableFrom(typeof(T)) && !(_transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.CopyFrom(_transform);
                _transform = rt;
            }
            T c = new T();
            c._gameObject = this;
            components.Add(c);
            if (!IsTemplate()) Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in All()) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        /// <summary>
        /// Unity leaves out inactive objects here by default; this stub has no active state, so it
        /// returns matches from every descendant.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(_transform, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list)
        {
            foreach (var c in t._gameObject.All()) if (c is T x && !c.destroyed) list.Add(x);
            foreach (var child in t.children.ToList()) Collect(child, list);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject._transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Only a field in this stub: changing it calls no OnEnable or OnDisable as Unity does, and
        /// Frame just skips update calls while it is false.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(p, localScale) + localPosition;
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        internal virtual void CopyFrom(Transform t)
        {
            _gameObject = t._gameObject;
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
            if (t._parent != null)
            {
                int i = t._parent.children.IndexOf(t);
                t._parent.children[i] = this;
                _parent = t._parent;
            }
            foreach (var c in t.children) { c._parent = this; children.Add(c); }
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }

    /// <summary>
    /// Stand-in only: the host's handle on the frame loop. Frame runs one frame; Quit ends the run.
    /// </summary>
    public static class Engine
    {
        internal static List<Behaviour> live = new List<Behaviour>();
        internal static List<Behaviour> toStart = new List<Behaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        static List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        static HashSet<SpriteRenderer> seen = new HashSet<SpriteRenderer>();
        /// <summary>
        /// Pointer events the host gives, sent in the next frame's Update phase, as Unity's event
        /// system does.
        /// </summary>
        public static List<Action> pointerEvents = new List<Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Destroys every object, so a new run starts with none.</summary>
        public static void Reset()
        {
            foreach (var b in live.ToList()) DestroyNow(b.gameObject);
            live.Clear();
            toStart.Clear();
            destroyQueue.Clear();
            renderers.Clear();
            seen.Clear();
            pointerEvents.Clear();
            Input.Reset();
        }

        internal static void Call(object target, string method, params object[] args)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType()).ToArray(), null);
                methods[key] = m;
            }
            if (m != null) m.Invoke(target, args);
        }

        internal static void Awake(Component c)
        {
            if (c is Behaviour b)
            {
                live.Add(b);
                toStart.Add(b);
                Call(b, "Awake");
            }
            else if (c is SpriteRenderer r) renderers.Add(r);
        }

        internal static void Wake(GameObject go)
        {
            foreach (var c in go.GetComponentsInChildren<Component>()) Awake(c);
        }

        public static void Frame()
        {
            while (toStart.Count > 0)
            {
                var starting = toStart.ToList();
                toStart.Clear();
                // Start runs here even when enabled is false, while Unity waits until the
                // behaviour is enabled.
                foreach (var b in starting) if (!b.destroyed) Call(b, "Start");
            }
            // Exactly one FixedUpdate per frame here, while Unity runs fixed steps by elapsed
            // time, zero or several per frame.
            foreach (var phase in new[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                if (phase == "Update")
                {
                    var events = pointerEvents.ToList();
                    pointerEvents.Clear();
                    foreach (var e in events) e();
                }
                foreach (var b in live.ToList())
                    if (!b.destroyed && b.enabled && !toStart.Contains(b)) Call(b, phase);
            }
            Cull();
            foreach (var b in live.ToList())
                if (!b.destroyed && b.GetComponent<Camera>() != null) Call(b, "OnPostRender");
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in queue) DestroyNow(o);
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Culling before rendering, as Unity does: a sprite renderer that came into or left the
        /// main camera's view since the last frame has its object's scripts told.
        /// </summary>
        static void Cull()
        {
            Camera cam = Camera.main;
            renderers.RemoveAll(r => r.destroyed);
            seen.RemoveWhere(r => r.destroyed);
            foreach (var r in renderers.ToList())
            {
                bool visible = r.enabled && r.sprite != null && cam != null && InView(cam, r);
                if (visible == seen.Contains(r)) continue;
                if (visible) seen.Add(r); else seen.Remove(r);
                foreach (var c in r.gameObject.components.OfType<Behaviour>().ToList())
                    if (!c.destroyed) Call(c, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }

        static bool InView(Camera cam, SpriteRenderer r)
        {
            // The view is taken as an orthographic, unrotated box around the camera's position,
            // not a full frustum test as in Unity.
            float h = cam.orthographicSize, w = h * Screen.width / Screen.height;
            Vector3 c = cam.transform.position;
            Bounds b = r.sprite.bounds;
            Vector3 p = r.transform.TransformPoint(b.min), q = r.transform.TransformPoint(b.min + b.size);
            return Math.Max(p.x, q.x) >= c.x - w && Math.Min(p.x, q.x) <= c.x + w
                && Math.Max(p.y, q.y) >= c.y - h && Math.Min(p.y, q.y) <= c.y + h;
        }

        /// <summary>Ends the run: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Quit()
        {
            foreach (var b in live.ToList()) Call(b, "OnApplicationQuit");
            foreach (var b in live.ToList()) DestroyNow(b.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                go.destroyed = true;
                foreach (var c in go.All()) DestroyNow(c);
                if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
                go.transform._parent = null;
            }
            else if (o is Transform t)
            {
                if (!t.gameObject.destroyed) DestroyNow(t.gameObject);
                t.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && live.Remove(b)) Call(b, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        /// <summary>Copies a hierarchy; references into it are pointed at the copy.</summary>
        internal static GameObject Clone(GameObject go, Dictionary<object, object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneTree(go, null, map, pairs);
            foreach (var (from, to) in pairs)
            {
                // Every instance field is copied, private ones included, while Unity's Instantiate
                // copies only serialized fields and leaves the rest at their defaults.
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(to, Remap(f.GetValue(from), map));
            }
            return root;
        }

        static GameObject CloneTree(GameObject go, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(parent == null ? go.name + "(Clone)" : go.name, parent);
            copy.tag = go.tag;
            map[go] = copy;
            if (go.transform is RectTransform)
            {
                var rt = new RectTransform();
                rt.CopyFrom(copy._transform);
                copy._transform = rt;
            }
            map[go.transform] = copy.transform;
            copy.transform.localPosition = go.transform.localPosition;
            copy.transform.localRotation = go.transform.localRotation;
            copy.transform.localScale = go.transform.localScale;
            if (go.transform is RectTransform r) ((RectTransform)copy.transform).sizeDelta = r.sizeDelta;
            foreach (var c in go.components)
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc._gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (var child in go.transform.children) CloneTree(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object m)) return m;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return v;
        }
    }
}
