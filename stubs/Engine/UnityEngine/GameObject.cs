// Stand-in for UnityEngine.GameObject: a named, tagged object with an active state, a Transform and
// components. A placeholder object (what a scene or prefab would have held) creates a component or
// child when asked for one that it lacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool m_Active = true, m_Placeholder, m_Asset, m_DontDestroy;
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Transform.m_Awoken = true;
            m_Components.Add(m_Transform);
            Runtime.AddObject(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is kept as the tag, and null becomes Untagged; Unity throws when a tag that
        /// is not defined in the project is assigned.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public int layer { get; set; }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return !m_Destroyed && !InAsset && ActiveChain; } }
        internal bool InAsset { get { return m_Transform.root.m_GameObject.m_Asset; } }
        internal bool ActiveChain { get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.ActiveChain); } }

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            var before = Runtime.ActiveStates(this);
            m_Active = value;
            Runtime.ApplyActiveChanges(before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Placeholders.Fill(c);
            Runtime.Register(c);
            if (activeInHierarchy) Runtime.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            // A normal object gives null here, as in Unity, but a placeholder object builds the
            // missing component and returns it, where Unity would give null.
            return m_Placeholder ? Placeholders.Make(this, type) : null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = Below(includeInactive).SelectMany(g => g.m_Components).Where(c => !c.m_Destroyed).OfType<T>().FirstOrDefault();
            // On a placeholder, a miss makes the component on this object itself; Unity would
            // return null.
            if (found == null && m_Placeholder) found = GetComponent<T>();
            return found;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Below(includeInactive).SelectMany(g => g.m_Components).Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.ActiveChain)
                    foreach (Component c in t.m_GameObject.m_Components)
                        if (c is T found && !c.m_Destroyed) return found;
            return default(T);
        }

        // this object and its descendants, depth first (inactive ones only when asked)
        internal List<GameObject> Below(bool includeInactive)
        {
            var list = new List<GameObject>();
            if (includeInactive || ActiveChain) AddBelow(list, includeInactive);
            return list;
        }
        void AddBelow(List<GameObject> list, bool includeInactive)
        {
            list.Add(this);
            foreach (Transform child in m_Transform.m_Children)
                if (includeInactive || child.m_GameObject.m_Active) child.m_GameObject.AddBelow(list, includeInactive);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return; // Unity sends no message to an inactive object
            bool any = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                Runtime.Invoke(c, methodName, value, false, out bool found);
                any |= found;
            }
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Runtime.Roots())
                if (g.activeInHierarchy)
                {
                    GameObject hit = FindBelow(g, name);
                    if (hit != null) return hit;
                }
            return null;
        }
        static GameObject FindBelow(GameObject root, string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                if (root.name != path.Substring(0, i)) return null;
                Transform t = root.m_Transform.FindExisting(path.Substring(i + 1));
                return t != null && t.m_GameObject.activeInHierarchy ? t.m_GameObject : null;
            }
            return root.Below(false).FirstOrDefault(g => g.name == name);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that no object carries gives an empty array here; Unity throws for a tag that
            // is not defined in the project.
            return Runtime.Roots().SelectMany(g => g.Below(false)).Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
