// Stand-in for the Unity engine: UnityEngine.Application (paths, platform, Quit).
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Unknown = 43 }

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
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string unityVersion { get { return "2019.4.0f1"; } }
        public static string identifier { get; set; } = "com.evtatix.travelblast";
        public static string productName { get; set; } = "Travel Blast!";
        public static string companyName { get; set; } = "EvtaTix";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }

        public static event Action quitting;
        internal static void RaiseQuitting() { Action q = quitting; if (q != null) q(); }

        public static void Quit() { Engine.Quit(); }
        public static void Quit(int exitCode) { Engine.Quit(); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        internal static void ResetPaths() { _persistent = null; }
    }
}
