// Stand-in for the Unity engine, not the engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly RectTransform m_Transform;
        internal bool m_ActiveSelf = true, m_Asset, m_Keep;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Lifecycle.s_BuildingAsset, true) { }
        internal GameObject(string name, bool asset, bool root)
        {
            this.name = name;
            m_Asset = asset;
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (root && !asset) Lifecycle.s_Roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && ((object)m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Lifecycle.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) Lifecycle.Refresh(mb);
            return c;
        }

        // An engine component type missing here is added blank; a game script is not (null).
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return Lifecycle.IsEngineComponent(type) ? AddComponent(type) : null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) found.Add(t);
            return found.ToArray();
        }

        // Self included; objects inactive in the hierarchy are skipped.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components) if (c is T t && !c.m_Destroyed) found.Add(t);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, found);
        }

        public void SendMessage(string methodName) { Lifecycle.Send(this, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Lifecycle.Send(this, methodName, value, true); }
        public void SendMessageUpwards(string methodName, object value)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent) Lifecycle.Send(t.m_GameObject, methodName, value, true);
        }

        // A name, or a path "a/b/c" (a leading "/" means from a root); live, active objects only.
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Lifecycle.LiveObjects())
            {
                if (go.name != parts[0] || (fromRoot && (object)go.m_Transform.m_Parent != null)) continue;
                GameObject cur = go;
                for (int i = 1; i < parts.Length && (object)cur != null; i++)
                {
                    GameObject next = null;
                    foreach (Transform c in cur.m_Transform.m_Children)
                        if (c.name == parts[i] && c.m_GameObject.m_ActiveSelf) { next = c.m_GameObject; break; }
                    cur = next;
                }
                if ((object)cur != null) return cur;
            }
            return null;
        }
    }
}
