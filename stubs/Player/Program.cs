// Stand-in for the Unity player: makes the boot object of the first scene (a GameObject carrying the
// game's SystemMgr, or the component named by the first argument), runs frames about 30 times a
// second, and between frames takes typed commands from stdin:
//   key NAME            a key (KeyCode name) goes down and up in the next frame
//   tap X Y             a mouse/touch up at a screen point (pixels, origin bottom-left)
//   send OBJECT METHOD [ARG]   what an NGUI button does: calls METHOD on the object's components
//                       (a game window or manager of that name not made yet is made first)
//   screen              prints the shown texts and pictures (UILabel, UISprite, UITexture; empty ones show nothing)
//   wait SECONDS        runs that long before the next command
//   quit                ends the player (so do the end of stdin and Application.Quit)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

static class Program
{
    const float FrameTime = 1f / 30f;
    static readonly BlockingCollection<string> s_Lines = new BlockingCollection<string>();

    static int Main(string[] args)
    {
        string bootName = args.Length > 0 ? args[0] : "SystemMgr";
        Assembly game = Assembly.Load("Game");
        Type boot = game.GetType(bootName) ?? game.GetTypes().FirstOrDefault(t => t.Name == bootName);
        if (boot == null || !typeof(MonoBehaviour).IsAssignableFrom(boot) || boot.IsAbstract)
        {
            Console.Error.WriteLine("No game component named " + bootName);
            return 1;
        }
        new GameObject(boot.Name).AddComponent(boot);

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) s_Lines.Add(line);
            s_Lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var clock = Stopwatch.StartNew();
        double next = 0, waitUntil = 0;
        while (!EngineLoop.QuitRequested)
        {
            while (clock.Elapsed.TotalSeconds >= waitUntil && s_Lines.Count > 0)
            {
                string line = s_Lines.Take();
                float seconds = Command(line.Trim());
                if (seconds < 0) return 0;
                waitUntil = clock.Elapsed.TotalSeconds + seconds;
            }
            if (clock.Elapsed.TotalSeconds >= waitUntil && s_Lines.IsCompleted) return 0;

            EngineLoop.Frame(FrameTime);
            next += FrameTime;
            double sleep = next - clock.Elapsed.TotalSeconds;
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
            else next = clock.Elapsed.TotalSeconds;
        }
        return 0;
    }

    // runs one command; returns the seconds to run before the next one, or -1 to quit
    static float Command(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return 0;
        switch (w[0])
        {
            case "key" when w.Length == 2:
                if (Enum.TryParse(w[1], true, out KeyCode key)) Input.PressKey(key);
                else Console.WriteLine("? unknown key " + w[1]);
                return 0;
            case "tap" when w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                                          && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y):
                Input.Tap(x, y);
                return 0;
            case "send" when w.Length >= 3:
                Send(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
                return 0;
            case "screen":
                Screen();
                return 0;
            case "wait" when w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s):
                return s;
            case "quit":
                return -1;
        }
        Console.WriteLine("? " + line);
        return 0;
    }

    // calls the method on every component of the object, as an NGUI button's EventDelegate does;
    // the object is looked for among the active ones first, then the inactive ones
    static void Send(string objectName, string method, string arg)
    {
        GameObject go = GameObject.Find(objectName)
            ?? Runtime.AllObjects().FirstOrDefault(g => g.name == objectName || PathOf(g) == objectName);
        // a window or manager the scene held, not made yet: made on first use, as SingleTon<T>.Instance does
        go ??= (Assembly.Load("Game").GetType(objectName)?.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as Component)?.gameObject;
        if (go == null) { Console.WriteLine("? no object " + objectName); return; }
        object value = arg == null ? null : int.TryParse(arg, out int n) ? n
            : float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : (object)arg;
        bool any = false;
        foreach (Component c in go.GetComponents<Component>())
        {
            Runtime.Invoke(c, method, value, value != null, out bool found);
            any |= found;
        }
        if (!any) Console.WriteLine("? " + objectName + " has no method " + method);
    }

    // the renderer's stand-in: every shown text, sprite and texture with its object's path
    static void Screen()
    {
        foreach (GameObject g in Runtime.AllObjects().Where(g => g.activeInHierarchy))
            foreach (Behaviour b in g.GetComponents<Behaviour>().Where(b => b.enabled))
            {
                string shown = Shown(b);
                if (shown != null) Console.WriteLine(b.GetType().Name + " " + PathOf(g) + " " + shown);
            }
        Console.WriteLine("--");
    }

    static string Shown(Behaviour b)
    {
        for (Type t = b.GetType(); t != null; t = t.BaseType)
            switch (t.Name)
            {
                case "UILabel": return Member(b, "text") is string text && text.Length > 0 ? "\"" + text + "\"" : null;
                case "UISprite": return Member(b, "spriteName") is string sprite && sprite.Length > 0 ? "sprite=" + sprite : null;
                case "UITexture": return Member(b, "mainTexture") is UnityEngine.Object o && o ? "texture=" + o.name : null;
            }
        return null;
    }

    static object Member(object o, string name)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        PropertyInfo p = o.GetType().GetProperty(name, all);
        if (p != null) return p.GetValue(o);
        return o.GetType().GetField(name, all)?.GetValue(o);
    }

    static string PathOf(GameObject g)
    {
        string path = g.name;
        for (Transform t = g.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }
}
