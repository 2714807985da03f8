// Part of the Unity engine stand-in (no Unity counterpart): the objects of the running scene and the
// machinery behind the lifecycle messages, Invoke, coroutines, Destroy, Instantiate and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]

namespace UnityEngine
{
    internal static class Runtime
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static string s_LoadScene, s_SceneName = "";

        class Invocation { public MonoBehaviour Owner; public string Name; public float Time; }

        static readonly List<Component> s_StartPending = new List<Component>();
        static readonly Dictionary<Type, string[]> s_Messages = new Dictionary<Type, string[]>();
        static readonly string[] s_FrameMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
        static readonly Dictionary<(Type, string), MethodInfo> s_NoArg = new Dictionary<(Type, string), MethodInfo>();

        internal static void AddObject(GameObject g) { s_Objects.Add(g); }

        internal static void Register(Component c)
        {
            s_Components.Add(c);
            if (!(c is Behaviour)) return;
            s_StartPending.Add(c);
            if (!s_Messages.TryGetValue(c.GetType(), out c.m_Messages))
                s_Messages[c.GetType()] = c.m_Messages = s_FrameMessages.Where(m => Methods(c.GetType(), m).Length > 0).ToArray();
        }
        internal static GameObject[] Roots()
        {
            return s_Objects.Where(g => !g.m_Destroyed && !g.m_Asset && g.m_Transform.m_Parent == null).ToArray();
        }
        internal static IEnumerable<Component> LiveComponents()
        {
            return s_Components.Where(c => !c.m_Destroyed && !c.m_GameObject.InAsset).ToArray();
        }
        internal static IEnumerable<GameObject> AllObjects() { return s_Objects.Where(g => !g.m_Destroyed && !g.InAsset).ToArray(); }

        // ---- messages found by name, private methods too
        static MethodInfo[] Methods(Type type, string name)
        {
            var key = (type, name);
            if (s_Methods.TryGetValue(key, out MethodInfo[] found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            return s_Methods[key] = found;
        }

        internal static object Invoke(Component c, string name, object value, bool useValue, out bool found)
        {
            found = false;
            MethodInfo[] ms = Methods(c.GetType(), name);
            MethodInfo m = null;
            if (value != null || useValue)
                m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null && value == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && !x.GetParameters()[0].ParameterType.IsValueType);
            if (m == null) return null;
            found = true;
            return Run(m, c, m.GetParameters().Length == 1 ? new[] { value } : null);
        }

        // an exception in a script is logged and the frame goes on, as in Unity
        static object Run(MethodInfo m, Component c, object[] args)
        {
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // a lifecycle message: the method of that name without parameters, if the class has one
        internal static void Call(Component c, string name)
        {
            var key = (c.GetType(), name);
            if (!s_NoArg.TryGetValue(key, out MethodInfo m))
                s_NoArg[key] = m = Methods(key.Item1, name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return;
            object r = Run(m, c, null);
            if (r is IEnumerator e && c is MonoBehaviour mb && name == "Start") StartCoroutine(mb, e, null);
        }

        // ---- lifecycle
        internal static void Awaken(Component c)
        {
            if (c.m_Awoken || c.m_Destroyed) return;
            c.m_Awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b && b.m_Enabled && c.m_GameObject.activeInHierarchy && !c.m_Destroyed) Call(c, "OnEnable");
        }

        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
        {
            return root.Below(true).Select(g => new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy)).ToList();
        }

        internal static void ApplyActiveChanges(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var kv in before)
            {
                GameObject g = kv.Key;
                if (g.m_Destroyed || g.activeInHierarchy == kv.Value) continue;
                bool now = g.activeInHierarchy;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed || g.activeInHierarchy != now) continue;
                    if (now)
                    {
                        if (!c.m_Awoken) Awaken(c);
                        else if (c is Behaviour b && b.m_Enabled) Call(c, "OnEnable");
                    }
                    else
                    {
                        if (c.m_Awoken && c is Behaviour b && b.m_Enabled) Call(c, "OnDisable");
                        if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        // returns whether any Start ran (a Start may create objects that start in the same frame)
        internal static bool RunStarts()
        {
            bool any = false;
            s_StartPending.RemoveAll(c => c.m_Started || c.m_Destroyed);
            foreach (Component c in s_StartPending.ToArray())
                if (!c.m_Started && c.m_Awoken && !c.m_Destroyed && ((Behaviour)c).isActiveAndEnabled)
                {
                    c.m_Started = any = true;
                    Call(c, "Start");
                }
            return any;
        }

        internal static void Broadcast(string message)
        {
            foreach (Component c in s_Components.ToArray())
                if (c.m_Messages != null && c.m_Started && !c.m_Destroyed && Array.IndexOf(c.m_Messages, message) >= 0 && ((Behaviour)c).isActiveAndEnabled)
                    Call(c, message);
        }

        // ---- Invoke
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay)
        {
            s_Invokes.Add(new Invocation { Owner = owner, Name = name, Time = UnityEngine.Time.time + delay });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(i => i.Owner == (object)owner && (name == null || i.Name == name));
        }
        internal static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (i.Time > UnityEngine.Time.time || !s_Invokes.Contains(i)) continue;
                s_Invokes.Remove(i);
                if (!i.Owner.m_Destroyed) Invoke(i.Owner, i.Name, null, false, out bool _);
            }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Owner == (object)owner && which(co)) { co.m_Done = true; s_Coroutines.Remove(co); }
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.m_Done) return;
            if (!more) { co.m_Done = true; s_Coroutines.Remove(co); return; }
            object y = co.m_Routine.Current;
            co.m_Frame = Time.frameCount;
            if (y is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction)) y = StartCoroutine(co.m_Owner, nested, null);
            co.m_Wait = y;
        }

        static bool Ready(Coroutine co, bool fixedPhase)
        {
            object w = co.m_Wait;
            if (w is WaitForFixedUpdate) return fixedPhase && Time.frameCount > co.m_Frame;
            if (fixedPhase) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_Until;
            if (w is Coroutine c) return c.m_Done;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return Time.frameCount > co.m_Frame;
        }

        internal static void RunCoroutines(bool fixedPhase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
                if (Ready(co, fixedPhase)) Step(co);
            }
        }

        // ---- Destroy
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
        internal static void RunDestroys()
        {
            foreach (var kv in s_Destroy.ToArray())
                if (kv.Value <= Time.time)
                {
                    s_Destroy.Remove(kv);
                    if (!kv.Key.m_Destroyed) DestroyNow(kv.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                GameObject[] all = g.Below(true).ToArray();
                foreach (GameObject x in all)
                    if (x.activeInHierarchy)
                        foreach (Component c in x.m_Components.ToArray())
                            if (c.m_Awoken && c is Behaviour b && b.m_Enabled && !c.m_Destroyed) Call(c, "OnDisable");
                foreach (GameObject x in all)
                    foreach (Component c in x.m_Components.ToArray())
                        if (!c.m_Destroyed) { if (c.m_Awoken) Call(c, "OnDestroy"); Forget(c); }
                foreach (GameObject x in all) { x.m_Destroyed = true; s_Objects.Remove(x); }
                g.m_Transform.m_Parent?.m_Children.Remove(g.m_Transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the Transform component is not allowed."); return; }
                if (c.m_Awoken && c is Behaviour b && b.m_Enabled && c.m_GameObject.activeInHierarchy) Call(c, "OnDisable");
                if (c.m_Awoken) Call(c, "OnDestroy");
                Forget(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            s_Components.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
        }

        // ---- Instantiate: a deep copy of the object tree; references inside the tree point to the copies
        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Value is Component c && !(c is Transform)) Remap(c, map);
            foreach (GameObject g in root.Below(false))
                foreach (Component c in g.m_Components.ToArray())
                    Awaken(c);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name);
            g.m_Active = src.m_Active;
            g.m_Placeholder = src.m_Placeholder;
            g.tag = src.tag;
            g.layer = src.layer;
            Transform st = src.m_Transform, t = g.m_Transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[src] = g; map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                copy.m_GameObject = g; copy.m_Awoken = false; copy.m_Started = false;
                g.m_Components.Add(copy);
                Register(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                GameObject gc = CopyTree(child.m_GameObject, map);
                gc.m_Transform.m_Parent = t;
                t.m_Children.Add(gc.m_Transform);
            }
            return g;
        }

        /// <summary>
        /// Only the component's own fields are remapped, along with one-dimensional arrays and
        /// List&lt;&gt; values held directly in them. References inside nested serializable objects
        /// keep pointing at the originals, unlike Unity's Instantiate, which redirects references
        /// anywhere in the copied serialized data.
        /// </summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is Array a)
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length && copy.Rank == 1; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) copy.Add(e is Object oe && map.TryGetValue(oe, out Object me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
        }

        // ---- scene loading and reset
        internal static void RunSceneLoad()
        {
            if (s_LoadScene == null) return;
            string name = s_LoadScene;
            s_LoadScene = null;
            foreach (GameObject g in Roots())
                if (!g.m_DontDestroy) DestroyNow(g);
            // Here a scene load only destroys the old roots that are not kept across loads and
            // records the new name. This method creates none of the new scene's objects, unlike
            // SceneManager.LoadScene in Unity, which loads the scene's contents.
            s_SceneName = name;
        }

        internal static void Reset()
        {
            // an OnDestroy may make new objects (a singleton asked for): those go in the next pass
            for (int pass = 0; pass < 5 && s_Objects.Count > 0; pass++)
                foreach (GameObject g in s_Objects.Where(x => x.m_Transform.m_Parent == null).ToArray()) DestroyNow(g);
            s_Objects.Clear(); s_Components.Clear(); s_StartPending.Clear(); s_Destroy.Clear(); s_Invokes.Clear(); s_Coroutines.Clear();
            s_LoadScene = null; s_SceneName = "";
        }
    }
}
