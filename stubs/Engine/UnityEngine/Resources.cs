// Stand-in for UnityEngine.Resources: reads the game's Resources folder (beside the program, or
// UNITY_RESOURCES). Text files load as TextAsset; art that is not shipped loads as a placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".csv", ".txt", ".json", ".xml", ".bytes" };

        internal static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "Resources") : env;
            }
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path)
        {
            if (s_Loaded.TryGetValue(path, out Object o) && !Object.IsNull(o)) return o;
            string prefab = Path.Combine(Root, path + ".prefab.json");
            if (File.Exists(prefab)) return s_Loaded[path] = PrefabData.Load(prefab, Path.GetFileName(path));
            foreach (string ext in s_TextExtensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return s_Loaded[path] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            if (path.StartsWith("Tables/")) return null; // data, not art: missing means missing
            // A missing asset outside Tables gives a named empty Texture2D, AudioClip or
            // placeholder prefab, and that object is cached, unlike Unity, whose Resources.Load
            // returns null when nothing is found at the path.
            string last = Path.GetFileName(path);
            if (path.StartsWith("Textures/")) o = new Texture2D { name = last };
            else if (path.StartsWith("Sound/") || path.StartsWith("Sounds/")) o = new AudioClip { name = last };
            else o = Placeholders.Prefab(last);
            return s_Loaded[path] = o;
        }

        internal static void Reset() { s_Loaded.Clear(); }
    }
}
