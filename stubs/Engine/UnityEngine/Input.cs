// Stand-in for UnityEngine.Input, UnityEngine.KeyCode and UnityEngine.GUI.Button. Input comes from
// Input.Tap / Input.PressKey (stand-in only), each applied during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public static class Input
    {
        static readonly Queue<Vector3> s_PendingTaps = new Queue<Vector3>();
        static readonly List<KeyCode> s_PendingKeys = new List<KeyCode>();
        static readonly List<KeyCode> s_Keys = new List<KeyCode>();
        static bool s_Tapped;

        // stand-in only: a mouse/touch up at a screen point (pixels, origin bottom-left) in the next frame
        public static void Tap(float x, float y) { lock (s_PendingTaps) s_PendingTaps.Enqueue(new Vector3(x, y, 0)); }
        // stand-in only: the key goes down and up in the next frame
        public static void PressKey(KeyCode key) { lock (s_PendingTaps) s_PendingKeys.Add(key); }

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Tapped; }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Keys.Contains(key); }

        internal static bool Tapped { get { return s_Tapped; } }

        internal static void BeginFrame()
        {
            lock (s_PendingTaps)
            {
                s_Tapped = s_PendingTaps.Count > 0;
                if (s_Tapped) mousePosition = s_PendingTaps.Dequeue();
                s_Keys.Clear();
                s_Keys.AddRange(s_PendingKeys);
                s_PendingKeys.Clear();
            }
        }

        internal static void Reset()
        {
            lock (s_PendingTaps) { s_PendingTaps.Clear(); s_PendingKeys.Clear(); s_Keys.Clear(); s_Tapped = false; mousePosition = Vector3.zero; }
        }
    }

    public static class GUI
    {
        // true when this frame's tap falls inside the rectangle (GUI space: origin top-left)
        public static bool Button(Rect position, string text)
        {
            if (!Input.Tapped) return false;
            Vector3 m = Input.mousePosition;
            return position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }
}
