// Stand-in for the Unity engine: UnityEngine.Application (paths, platform, Quit).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        static string _persistent;

        // EVTATIX_DATA_PATH if set, else <cwd>/.evtatix-data; created on first use.
        public static string persistentDataPath
        {
            get
            {
                if (_persistent == null)
                {
                    string env = Environment.GetEnvironmentVariable("EVTATIX_DATA_PATH");
                    _persistent = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), ".evtatix-data") : env);
                }
                Directory.CreateDirectory(_persistent);
                return _persistent;
            }
        }
        // The game's own data folder; kept under persistentDataPath ("Assets") so that nothing is written elsewhere.
        public static string dataPath { get { return Path.Combine(persistentDataPath, "Assets"); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.evtatix.travelblast";

        public static void Quit() { Engine.Quit(); }
        public static void Quit(int exitCode) { Engine.Quit(); }

        internal static void ResetPaths() { _persistent = null; }
    }
}
