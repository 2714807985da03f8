// Stand-in for UnityEngine.Transform: position, rotation and scale in a parent/child tree.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = Vector3.zero, m_LocalScale = Vector3.one;
        Quaternion m_LocalRotation = Quaternion.identity;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        // the world position, rotation and scale stay as they were
        public Transform parent { get { return m_Parent; } set { SetParent(value); } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException, unlike Unity, which
        /// throws a UnityException saying the transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        /// <summary>
        /// No OnTransformParentChanged message is sent to this transform's components or those of
        /// its children, unlike Unity, which sends it when a parent changes. Only the OnEnable and
        /// OnDisable effects of the move are applied.
        /// </summary>
        void SetParent(Transform p)
        {
            if (p == m_Parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            var before = Runtime.ActiveStates(m_GameObject);
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            position = pos; rotation = rot;
            Vector3 ps = p != null ? p.lossyScale : Vector3.one;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            Runtime.ApplyActiveChanges(before);
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }
        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return localPosition;
                Vector3 s = m_Parent.lossyScale;
                return m_Parent.position + m_Parent.rotation * new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
            }
            set
            {
                if (m_Parent == null) { localPosition = value; return; }
                Vector3 v = Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
                Vector3 s = m_Parent.lossyScale;
                localPosition = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position, Vector3.up); }

        // path of child names separated by '/'; a placeholder, or a scene object holding placeholders
        // (a window whose prefab isn't shipped), creates the missing children
        public Transform Find(string n)
        {
            Transform t = FindExisting(n);
            if (t != null || !(m_GameObject.m_Placeholder || m_Children.Exists(c => c.m_GameObject.m_Placeholder))) return t;
            t = this;
            foreach (string part in n.Split('/'))
                t = t.FindExisting(part) ?? Placeholders.Child(t, part).transform;
            return t;
        }
        internal Transform FindExisting(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.name == part && !c.m_Destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
    }
}
