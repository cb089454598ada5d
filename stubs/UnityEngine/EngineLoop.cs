// Stand-in for the Unity engine, not the engine: the frame loop the host drives, and the script lifecycle.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Raised once a frame after Update, before OnGUI, with the scaled delta time.
        public static event Action<float> Tick;
        public static event Action Resetting;

        public static void Frame(float seconds = 0.02f)
        {
            // Time advances by the given seconds times timeScale, not by real elapsed time as
            // Unity's clock does.
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Lifecycle.RunStarts();
            // FixedUpdate runs exactly once per frame in this stub, with the frame's own delta
            // time, unlike Unity, which runs it zero or more times on a fixed step. No LateUpdate
            // phase is called at all, although Unity calls LateUpdate after Update.
            Lifecycle.Phase("FixedUpdate");
            Lifecycle.Phase("Update");
            if (Tick != null)
                foreach (Action<float> h in Tick.GetInvocationList())
                    try { h(Time.deltaTime); } catch (Exception e) { Debug.LogException(e); }
            Lifecycle.Phase("OnGUI");
            Input.s_Released.Clear();
            Lifecycle.FlushDestroys();
            SceneManagement.SceneManager.LoadPending();
            Lifecycle.s_Scripts.RemoveAll(s => s.m_Destroyed);
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / 0.02 - 1e-4);
            for (int i = 0; i < n; i++) Frame(0.02f);
        }

        // Destroys every object and clears the engine's state, for tests.
        public static void Reset()
        {
            foreach (GameObject go in Lifecycle.s_Roots.ToArray()) Lifecycle.DestroyNow(go);
            Resources.Clear();
            Lifecycle.s_Roots.Clear();
            Lifecycle.s_Scripts.Clear();
            Lifecycle.s_PendingStarts.Clear();
            Lifecycle.s_PendingDestroys.Clear();
            SceneManagement.SceneManager.Clear();
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.mousePosition = Vector3.zero;
            Input.s_Released.Clear();
            Application.quitRequested = false;
            AndroidJavaObject.calls.Clear();
            AndroidJavaObject.adFinishes = false;
            Camera.s_Main = null;
            Graphics.lastMaterial = null;
            Graphics.lastPass = -1;
            if (Resetting != null)
                foreach (Action h in Resetting.GetInvocationList())
                    try { h(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Scripts = new List<MonoBehaviour>();   // awoken, in order
        internal static List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroys = new List<Object>();
        internal static bool s_BuildingAsset;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool IsEngineType(Type t) { return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.")); }
        internal static bool IsEngineComponent(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && IsEngineType(t)
                && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
        }

        // Live, active objects of the scene, depth first.
        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_Roots) AddActive(go, list);
            return list;
        }
        static void AddActive(GameObject go, List<GameObject> list)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return;
            list.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) AddActive(c.m_GameObject, list);
        }
        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) Subtree(c.m_GameObject, list);
        }
        static List<MonoBehaviour> Scripts(GameObject root)
        {
            List<GameObject> objs = new List<GameObject>();
            Subtree(root, objs);
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objs) foreach (Component c in go.m_Components) if (c is MonoBehaviour s) list.Add(s);
            return list;
        }

        internal static GameObject NewChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name, parent.m_GameObject.m_Asset, false);
            Link(go.m_Transform, parent);
            return go;
        }

        // Moves t under p (or to the scene roots), in p's scene.
        internal static void Link(Transform t, Transform p)
        {
            GameObject go = t.m_GameObject;
            if ((object)t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else s_Roots.Remove(go);
            t.m_Parent = p;
            if ((object)p != null)
            {
                p.m_Children.Add(t);
                List<GameObject> objs = new List<GameObject>();
                Subtree(go, objs);
                foreach (GameObject o in objs) o.m_Asset = p.m_GameObject.m_Asset;
            }
            else if (!go.m_Asset) s_Roots.Add(go);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (s_Methods.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            for (Type k = type; found == null && k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
                foreach (MethodInfo m in k.GetMethods(All))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            return s_Methods[(type, name, argc)] = found;
        }
        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
        static void Call(MonoBehaviour s, string name)
        {
            MethodInfo m = FindMethod(s.GetType(), name, 0);
            if (m != null) Invoke(s, m, null);
        }
        internal static void Send(GameObject go, string name, object value, bool hasValue)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour s) || s.m_Destroyed) continue;
                MethodInfo m = hasValue ? FindMethod(s.GetType(), name, 1) ?? FindMethod(s.GetType(), name, 0) : FindMethod(s.GetType(), name, 0);
                if (m != null) Invoke(s, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }

        // ---- lifecycle ----
        static bool Live(MonoBehaviour s)
        {
            GameObject go = s.m_GameObject;
            return !s.m_Destroyed && !go.m_Destroyed && !go.m_Asset && go.activeInHierarchy;
        }

        // Brings a script's state in line with its object: Awake once, OnEnable/OnDisable on changes.
        internal static void Refresh(MonoBehaviour s)
        {
            if (!s.m_Awoken && Live(s))
            {
                s.m_Awoken = true;
                s_Scripts.Add(s);
                FillPlaceholders(s);
                Call(s, "Awake");
            }
            bool on = s.m_Awoken && Live(s) && s.m_Enabled;
            if (on && !s.m_On)
            {
                s.m_On = true;
                Call(s, "OnEnable");
                if (!s.m_Started && !s.m_StartQueued) { s.m_StartQueued = true; s_PendingStarts.Add(s); }
            }
            else if (!on && s.m_On)
            {
                s.m_On = false;
                Call(s, "OnDisable");
            }
        }
        internal static void RefreshTree(GameObject go) { foreach (MonoBehaviour s in Scripts(go)) Refresh(s); }

        // Placeholder rule (c): a null public field of type GameObject or an engine component
        // becomes a blank child named after the field.
        static void FillPlaceholders(MonoBehaviour s)
        {
            foreach (FieldInfo f in s.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                // Unity leaves such a field null when nothing is assigned, but this stub creates
                // the child instead, so the field is already set when Awake runs.
                if (f.IsInitOnly || (t != typeof(GameObject) && !IsEngineComponent(t)) || f.GetValue(s) != null) continue;
                GameObject child = NewChild(s.transform, f.Name);
                f.SetValue(s, t == typeof(GameObject) ? (object)child : child.GetComponent(t));
            }
        }

        internal static void RunStarts()
        {
            List<MonoBehaviour> keep = new List<MonoBehaviour>();
            for (int i = 0; i < s_PendingStarts.Count; i++)   // grows when a Start enables other scripts
            {
                MonoBehaviour s = s_PendingStarts[i];
                if (s.m_Destroyed || s.m_Started) continue;
                if (!s.m_On) { keep.Add(s); continue; }
                s.m_Started = true;
                Call(s, "Start");
            }
            s_PendingStarts = keep;
        }

        internal static void Phase(string name)
        {
            foreach (MonoBehaviour s in s_Scripts.ToArray())
                if (s.m_Started && s.m_On && !s.m_Destroyed) Call(s, name);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o)
        {
            if (!o.m_Destroyed && !s_PendingDestroys.Contains(o)) s_PendingDestroys.Add(o);
        }
        internal static void FlushDestroys()
        {
            for (int i = 0; i < s_PendingDestroys.Count; i++) DestroyNow(s_PendingDestroys[i]);   // OnDestroy may add more
            s_PendingDestroys.Clear();
        }
        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            // Unity refuses to destroy a Transform and logs an error, but here the Transform's
            // whole GameObject is destroyed instead.
            if (o is Transform t) o = t.m_GameObject;
            if (o is GameObject go)
            {
                List<GameObject> objs = new List<GameObject>();
                Subtree(go, objs);
                List<MonoBehaviour> scripts = Scripts(go);
                foreach (MonoBehaviour s in scripts) if (s.m_On) { s.m_On = false; Call(s, "OnDisable"); }
                foreach (MonoBehaviour s in scripts) if (s.m_Awoken && !s.m_Destroyed) Call(s, "OnDestroy");
                Transform tr = go.m_Transform;
                if ((object)tr.m_Parent != null) tr.m_Parent.m_Children.Remove(tr); else s_Roots.Remove(go);
                foreach (GameObject g in objs)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) c.m_Destroyed = true;
                }
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour s)
                {
                    if (s.m_On) { s.m_On = false; Call(s, "OnDisable"); }
                    if (s.m_Awoken) Call(s, "OnDestroy");
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        // ---- instantiate ----
        // Clones the whole hierarchy first, then wakes the clone's active scripts.
        internal static Object Instantiate(Object original, Transform parent, bool withParent, Action<Transform> place)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            bool asset = withParent && (object)parent != null && parent.m_GameObject.m_Asset;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, asset, map, pairs);
            root.name = src.name + "(Clone)";
            foreach ((Component from, Component to) in pairs) CopyFields(from, to, map);
            if (withParent && (object)parent != null) Link(root.m_Transform, parent);
            else s_Roots.Add(root);
            place?.Invoke(root.m_Transform);
            if (!root.m_Asset) RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, bool asset, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject dst = new GameObject(src.name, asset, false);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform st) { dst.m_Transform.CopyFrom(st); map[st] = dst.m_Transform; continue; }
                if (c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = dst;
                dst.m_Components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, asset, map, pairs);
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        // Engine components: their whole state; scripts: public serializable fields. References
        // into the cloned hierarchy are pointed at the copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Type type = from.GetType();
            if (IsEngineType(type))
            {
                for (Type k = type; k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
                    foreach (FieldInfo f in k.GetFields(All))
                        if (!typeof(UnityEvent).IsAssignableFrom(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
            }
            else
            {
                // Only public fields are copied to a script's clone, unlike Unity, which also
                // copies private fields marked SerializeField; other fields keep what the clone's
                // constructor set.
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (!f.IsInitOnly && Serialized(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
            }
            if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
        }

        static bool Serialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            // Generic types, List<T> included, count as not serialized here, so such fields are
            // not copied, unlike Unity, which copies a List<T> of serializable elements.
            if (t.IsGenericType) return false;
            return t != typeof(object) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return v;
        }
    }
}
