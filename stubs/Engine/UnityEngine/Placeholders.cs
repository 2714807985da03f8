// Part of the Unity engine stand-in (no Unity counterpart): the blank objects that stand for what a
// scene or prefab would have held. Serialized fields left unwired get what Unity's loader gives, but a
// GameObject or engine/UI component reference, or an array of GameObjects or of any components, gets
// placeholder children; a placeholder makes the component or child it is asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        // arrays of objects get this many (the code indexes serialized arrays up to 15)
        internal const int ArrayCount = 16;
        const int MaxDepth = 4;
        static int s_Depth;

        static bool IsEngineObject(Type t)
        {
            return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Component).Assembly && !t.IsAbstract);
        }

        internal static GameObject Prefab(string name)
        {
            var g = new GameObject(name);
            g.m_Asset = true;
            g.m_Placeholder = true;
            return g;
        }

        internal static GameObject Child(Transform parent, string name)
        {
            var g = new GameObject(name);
            g.m_Placeholder = true;
            g.m_Transform.m_Parent = parent;
            parent.m_Children.Add(g.m_Transform);
            return g;
        }

        // a component asked of a placeholder that lacks it
        internal static Component Make(GameObject g, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            return g.AddComponent(type);
        }

        static Object MakeChild(Component owner, string name, Type type)
        {
            GameObject g = Child(owner.transform, name);
            if (type == typeof(GameObject)) return g;
            return g.GetComponent(type);
        }

        internal static void Fill(Component c)
        {
            if (s_Depth >= MaxDepth) return;
            s_Depth++;
            try
            {
                for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != null; type = type.BaseType)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (f.GetValue(c) != null) continue;
                        object v = Default(c, f.Name, f.FieldType);
                        if (v != null) f.SetValue(c, v);
                    }
            }
            finally { s_Depth--; }
        }

        static object Default(Component owner, string name, Type t)
        {
            if (IsEngineObject(t)) return MakeChild(owner, name, t);
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (t == typeof(string)) return "";
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                bool make = (e == typeof(GameObject) || (typeof(Component).IsAssignableFrom(e) && !e.IsAbstract)) && t.GetArrayRank() == 1;
                Array a = Array.CreateInstance(e, make ? ArrayCount : 0);
                for (int i = 0; make && i < ArrayCount; i++) a.SetValue(MakeChild(owner, name + i, e), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsClass && !t.IsAbstract && t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(t);
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
