// Stand-in for UnityEngine.Application (a desktop Linux player), RuntimePlatform and SystemLanguage.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Read from UNITY_IDENTIFIER here, with a fixed fallback when unset, whereas Unity returns
        /// the bundle identifier from the player settings.
        /// </summary>
        public static string identifier { get { return Environment.GetEnvironmentVariable("UNITY_IDENTIFIER") ?? "com.local.game"; } }

        // a folder "UserData" beside the program, or the folder named by UNITY_DATA
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "UserData");
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // the language of the user's culture (or UNITY_LANGUAGE, a SystemLanguage name); English if unknown
        public static SystemLanguage systemLanguage
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_LANGUAGE");
                if (Enum.TryParse(env, out SystemLanguage l)) return l;
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.Name.StartsWith("zh")) return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                while (c.Parent != null && !c.Parent.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
                return Enum.TryParse(c.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.English;
            }
        }

        /// <summary>
        /// Only prints the address to stdout; Unity hands it to the system's browser or URL
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
        /// <summary>
        /// Only sets EngineLoop.QuitRequested, which EngineLoop.Frame and Run do not read, whereas
        /// Unity's player shuts down.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }
    }
}

namespace UnityEngine
{
    // Stand-in for UnityEngine.SystemInfo: this device's id is made once and kept in the file
    // DeviceId under Application.persistentDataPath (or taken from UNITY_DEVICE_ID).
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                if (!string.IsNullOrEmpty(env)) return env;
                string file = Path.Combine(Application.persistentDataPath, "DeviceId");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }
}
