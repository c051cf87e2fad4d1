// Stand-in for Unity's GameObject, Component and Behaviour (not the real engine)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject : Object
    {
        /// <summary>
        /// Components in the order they were added; the transform is always first, so a
        /// GetComponent for Transform finds it before any other match.
        /// </summary>
        internal readonly List<Component> comps = new List<Component>();
        internal bool selfActive = true, live, asset;
        internal bool blank;      // made by the stand-in (scene fill-in, Resources): GetComponent<T> adds what it lacks
        internal int fillDepth;   // how many fill-in steps made this object (0 = made by code)

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null, false) { }
        public GameObject(string name, params Type[] components) : this(name, null, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, Transform parent, bool asAsset)
        {
            this.name = name;
            asset = asAsset;
            var t = new RectTransform { go = this };
            transform = t;
            comps.Add(t);
            if (parent is not null) t.Attach(parent);
            else if (!asset) Engine.roots.Add(t);
            live = !asset && activeInHierarchy;
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && !asset && (transform._parent is null || transform._parent.go.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public T GetComponent<T>()
        {
            if (!typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsInterface)   // as Unity does
                throw new ArgumentException($"GetComponent requires that the requested component '{typeof(T).Name}' derives from MonoBehaviour or Component or is an interface.");
            foreach (var c in comps) if (c is T t) return t;
            // On a blank object, a missing concrete component is added and returned. Unity's
            // GetComponent never adds a component; it gives null.
            if (blank && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract) return (T)(object)AddComponent(typeof(T));
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            // Same as above: on a blank object a missing concrete type is added, where Unity would
            // return null.
            return blank && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? AddComponent(type) : null;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in comps) if (c is T t) r.Add(t);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r);
            return r.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> r)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T t) r.Add(t);
            foreach (var k in g.transform.kids.ToArray()) Collect(k.go, inactive, r);
        }
    }

    public partial class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public partial class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => _enabled && go is not null && go.activeInHierarchy;
    }
}
