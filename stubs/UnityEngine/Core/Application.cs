// Stand-in for Unity's Application, Screen, Cursor and the platform and language enums.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXDashboardPlayer = 4, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian, Croatian = SerboCroatian, Farsi = 43
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static partial class Application
    {
        internal static bool s_QuitRequested;
        internal static RuntimePlatform s_Platform = RuntimePlatform.LinuxPlayer;
        internal static SystemLanguage s_Language = SystemLanguage.English;
        internal static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "DralaviaStandIn", "persistent");
        internal static string s_DataPath;

        public static RuntimePlatform platform { get { return s_Platform; } }
        public static SystemLanguage systemLanguage { get { return s_Language; } }
        /// <summary>
        /// Always false here. Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return s_Platform == RuntimePlatform.Android || s_Platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isConsolePlatform { get { return s_Platform == RuntimePlatform.PS4 || s_Platform == RuntimePlatform.XboxOne || s_Platform == RuntimePlatform.Switch; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// This value and productName are fixed here. Unity reads both from the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        /// <summary>
        /// Always NotReachable here, whatever the network. Unity reports the device's current
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static string dataPath { get { return s_DataPath ?? Path.Combine(ProjectPaths.Root, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.Combine(Path.GetTempPath(), "DralaviaStandIn", "cache"); } }

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
        }

        /// <summary>Ends the stand-in's frame loop after this frame; OnApplicationQuit goes to every object first.</summary>
        public static void Quit() { s_QuitRequested = true; }
        /// <summary>
        /// The exit code is ignored here. Unity passes it to the process on platforms that support
        /// it.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }
        /// <summary>
        /// Only logs the address here. Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static partial class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// Holds only the current resolution here. Unity lists every mode the display supports.
        /// </summary>
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void ResetInternal() { width = 1280; height = 720; fullScreen = false; }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static partial class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    internal static class ProjectPaths
    {
        static string s_Root;

        /// <summary>The repository root: the nearest folder up from the working or base directory that holds Assets/.</summary>
        internal static string Root
        {
            get
            {
                if (s_Root != null) return s_Root;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
                            return s_Root = d.FullName;
                return s_Root = Directory.GetCurrentDirectory();
            }
        }
    }
}
