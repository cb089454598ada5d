// Stand-in for the Unity engine, not the engine: Transform and RectTransform (positions without rotation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition, m_LocalScale = Vector3.one, m_LocalEuler;

        internal Transform() { }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Lifecycle.Link(this, parent);
            // Only the world position is carried over; Unity's SetParent with worldPositionStays
            // also keeps the world rotation and scale, which here stay as their local values under
            // the new parent.
            if (worldPositionStays) position = world;
            Lifecycle.RefreshTree(m_GameObject);
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale { get { return (object)m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); } }

        // The parent's position plus localPosition times the parent's scale.
        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.position + Mul(m_LocalPosition, m_Parent.lossyScale); }
            set
            {
                if ((object)m_Parent == null) { m_LocalPosition = value; return; }
                Vector3 d = value - m_Parent.position, s = m_Parent.lossyScale;
                m_LocalPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Vector3 localEulerAngles
        {
            get { return new Vector3(Norm(m_LocalEuler.x), Norm(m_LocalEuler.y), Norm(m_LocalEuler.z)); }
            set { m_LocalEuler = value; }
        }
        public Vector3 eulerAngles
        {
            get { Vector3 e = (object)m_Parent == null ? m_LocalEuler : m_LocalEuler + m_Parent.RawEuler(); return new Vector3(Norm(e.x), Norm(e.y), Norm(e.z)); }
            set { m_LocalEuler = (object)m_Parent == null ? value : value - m_Parent.RawEuler(); }
        }
        Vector3 RawEuler() { return (object)m_Parent == null ? m_LocalEuler : m_LocalEuler + m_Parent.RawEuler(); }
        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }

        // Placeholder rule (a): a missing child along the path is made blank.
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.m_Children) if (c.name == part) { next = c; break; }
                // Unity's Find returns null when a name on the path is missing; this stub never
                // returns null and adds the missing child instead.
                cur = next ?? Lifecycle.NewChild(cur, part).m_Transform;
            }
            return cur;
        }

        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public void SetAsFirstSibling()
        {
            List<Transform> list = (object)m_Parent == null ? null : m_Parent.m_Children;
            if (list != null) { list.Remove(this); list.Insert(0, this); }
            else if (Lifecycle.s_Roots.Remove(m_GameObject)) Lifecycle.s_Roots.Insert(0, m_GameObject);
        }

        internal void CopyFrom(Transform s)
        {
            m_LocalPosition = s.m_LocalPosition; m_LocalScale = s.m_LocalScale; m_LocalEuler = s.m_LocalEuler;
            if (this is RectTransform r && s is RectTransform rs) r.sizeDelta = rs.sizeDelta;
        }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        static float Norm(float a) { a %= 360f; return a < 0 ? a + 360f : a; }
    }

    // Every GameObject's transform is one of these.
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}
