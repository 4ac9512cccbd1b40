// Stand-in for Unity's UnityEngine.GameObject (engine not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_DontDestroy, m_IsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            m_IsAsset = Engine.BuildingAsset;
            Attach(new Transform());
            if (!m_IsAsset) Engine.AddRoot(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            c.OnAdded();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType.GetCustomAttribute<DisallowMultipleComponent>(true) != null && GetComponent(componentType) != null
                || componentType.IsAssignableFrom(transform.GetType()))
            {
                Debug.LogWarning($"Can't add component '{componentType.Name}' to {name} because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform.ReplaceWith(componentType);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (!m_IsAsset && c is MonoBehaviour mb && activeInHierarchy) Engine.Awaken(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_Components) if (c is T t) l.Add(t);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var l = new List<T>();
            Collect(transform, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(transform, includeInactive, l, false);
            return l.ToArray();
        }

        static bool Collect<T>(Transform t, bool inactive, List<T> l, bool first)
        {
            foreach (var c in t.gameObject.m_Components)
                if (c is T x) { l.Add(x); if (first) return true; }
            foreach (var ch in t.m_Children)
                if ((inactive || ch.gameObject.m_ActiveSelf) && Collect(ch, inactive, l, first)) return true;
            return false;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_Parent)
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.m_Components)
                        if (c is T x) return x;
            return default;
        }

        public void SendMessage(string methodName)
        {
            bool found = false;
            foreach (var c in m_Components.ToArray())
            {
                var m = c is MonoBehaviour ? Engine.FindMethod(c.GetType(), methodName) : null;
                if (m == null) continue;
                found = true;
                Engine.Invoke(c, m);
            }
            if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in Engine.Roots)
                    if (r.name == parts[0] && r.gameObject.m_ActiveSelf)
                    {
                        var t = parts.Length > 1 ? r.Find(parts[1]) : r;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in Engine.SceneObjects)
                if (go.m_Name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
