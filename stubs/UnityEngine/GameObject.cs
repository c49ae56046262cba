// Stand-in for Unity's engine (UnityEngine): GameObject, with a real hierarchy (through Transform),
// active state, components and SendMessage by method name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool placeholder, asset, keep;
        internal bool selfActive = true;
        // When it was made or last shown: of several shown objects, the last opened is on top.
        static int opens;
        internal int openedAt = ++opens;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            transform = new Transform();
            transform.go = this;
            comps.Add(transform);
            if (!asset) EngineHost.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This stub stores any int as the layer, while Unity logs an error and leaves the layer
        /// unchanged for a value outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get { return selfActive && !destroyed && (transform.parent == null || transform.parent.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            if (value) openedAt = ++opens;
            if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (a.m_Type0 != type && GetComponentNoAdd(a.m_Type0) == null) AddComponent(a.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (placeholder) EngineHost.Fill(c);
            EngineHost.Added(c);
            return c;
        }

        internal Component GetComponentNoAdd(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(Type type)
        {
            var c = GetComponentNoAdd(type);
            // On a placeholder object this stub adds a missing concrete component and returns it,
            // while Unity's GetComponent returns null and never adds a component.
            if (c == null && placeholder && !type.IsAbstract && typeof(Component).IsAssignableFrom(type)) c = AddComponent(type);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }

        IEnumerable<GameObject> Below(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var g in child.go.Below(includeInactive)) yield return g;
        }

        Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var g in Below(includeInactive)) { var c = g.GetComponentNoAdd(type); if (c != null) return c; }
            // On a placeholder object a miss in the hierarchy also adds the component to this
            // object through GetComponent, while Unity returns null.
            return placeholder ? GetComponent(type) : null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Below(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray(); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineHost.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (var g in EngineHost.objects.ToArray())
                if (g.activeInHierarchy && !g.destroyed && (name.Contains('/') ? EngineHost.PathOf(g).EndsWith(name.TrimStart('/')) : g.name == name)) return g;
            return null;
        }
    }
}
