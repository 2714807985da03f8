// Part of the Unity engine stand-in (Unity's prefab files): a prefab that holds level data rather
// than art, such as a stage's paths or a list row's badges, ships as Resources/<path>.prefab.json in
// its plainest form: a tree of objects, each with a name, a local "position" [x,y,z], "children", and
// its components by type name with their field values. It loads as a prefab template, like a
// placeholder prefab; an object given "placeholder": false holds only what its data and its
// components' fields give.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabData
    {
        internal static GameObject Load(string file, string name)
        {
            GameObject root = Placeholders.Prefab(name);
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                Build(root, doc.RootElement);
            return root;
        }

        static void Build(GameObject g, JsonElement node)
        {
            foreach (JsonProperty p in node.EnumerateObject())
            {
                if (p.Name == "name") continue;
                if (p.Name == "placeholder") g.m_Placeholder = p.Value.GetBoolean();
                else if (p.Name == "position") g.transform.localPosition = (Vector3)Value(p.Value, typeof(Vector3));
                else if (p.Name == "children")
                    foreach (JsonElement c in p.Value.EnumerateArray())
                        Build(Placeholders.Child(g.transform, c.GetProperty("name").GetString()), c);
                else
                {
                    Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p.Name)).First(t => t != null);
                    Component comp = g.AddComponent(type);
                    foreach (JsonProperty f in p.Value.EnumerateObject())
                    {
                        FieldInfo field = type.GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        field.SetValue(comp, Value(f.Value, field.FieldType));
                    }
                }
            }
        }

        static object Value(JsonElement v, Type t)
        {
            if (t == typeof(Vector3)) return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt32());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement e in v.EnumerateArray()) list.Add(Value(e, t.GetGenericArguments()[0]));
                return list;
            }
            return JsonSerializer.Deserialize(v.GetRawText(), t);
        }
    }
}
