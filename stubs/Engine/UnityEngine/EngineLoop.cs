// Part of the Unity engine stand-in (no Unity counterpart): the driving API used by the start program
// and the tests to step frames, and UnityEngine.SceneManagement.SceneManager.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static float s_FixedTime;

        // set by Application.Quit()
        public static bool QuitRequested { get; set; }
        // every Debug.LogError message and logged exception since the last Reset
        public static readonly List<string> Errors = new List<string>();

        // one frame: input, Start, FixedUpdate, Update, Invoke and coroutines, LateUpdate, OnGUI,
        // deferred Destroy, then a scene load if one was asked for
        public static void Frame(float dt = 1f / 30f)
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            for (int pass = 0; pass < 10 && Runtime.RunStarts(); pass++) { }
            s_FixedTime += Math.Min(Time.deltaTime, 1f / 3f);
            for (int n = 0; s_FixedTime >= Time.fixedDeltaTime && n < 20; n++)
            {
                s_FixedTime -= Time.fixedDeltaTime;
                Runtime.Broadcast("FixedUpdate");
                Runtime.RunCoroutines(true);
            }
            Runtime.Broadcast("Update");
            Runtime.RunInvokes();
            Runtime.RunCoroutines(false);
            Runtime.Broadcast("LateUpdate");
            Runtime.Broadcast("OnGUI");
            Runtime.RunDestroys();
            Runtime.RunSceneLoad();
        }

        // frames until that much unscaled time has passed; each frame sleeps a millisecond so that
        // background work (HTTP requests, sockets) goes on and some real time passes
        // Frames run faster than real time, except while a request is on its way, so that the
        // game's time-outs see the wait that the real network takes.
        static void Pace(float dt) { Thread.Sleep(WWW.Pending ? (int)(dt * 1000f) : 1); }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += dt) { Frame(dt); Pace(dt); }
        }

        // frames until done() or the time is up; returns done()
        public static bool RunUntil(Func<bool> done, float maxSeconds, float dt = 1f / 30f)
        {
            for (float t = 0f; !done() && t < maxSeconds; t += dt) { Frame(dt); Pace(dt); }
            return done();
        }

        // destroys every object (persistent ones too) and clears input, time and the scene name
        public static void Reset()
        {
            Runtime.Reset();
            Resources.Reset();
            Input.Reset();
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            s_FixedTime = 0f;
            QuitRequested = false;
            Errors.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // takes effect at the end of the frame: every root object not kept by DontDestroyOnLoad goes
        public static void LoadScene(string sceneName) { Runtime.s_LoadScene = sceneName; }
        public static Scene GetActiveScene() { return new Scene { name = Runtime.s_SceneName }; }
    }
}
