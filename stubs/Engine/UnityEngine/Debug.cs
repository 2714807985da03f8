// Stand-in for UnityEngine.Debug: log lines go to stdout (errors to stderr); UNITY_QUIET=1 silences
// plain logs. Errors and exceptions are also kept in EngineLoop.Errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly bool s_Quiet = Environment.GetEnvironmentVariable("UNITY_QUIET") == "1";

        public static void Log(object message) { if (!s_Quiet) Console.WriteLine("[Log] " + message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { if (!s_Quiet) Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message)
        {
            lock (EngineLoop.Errors) EngineLoop.Errors.Add(message?.ToString());
            Console.Error.WriteLine("[Error] " + message);
        }
        public static void LogException(Exception exception)
        {
            lock (EngineLoop.Errors) EngineLoop.Errors.Add(exception.ToString());
            Console.Error.WriteLine("[Exception] " + exception);
        }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
    }
}
