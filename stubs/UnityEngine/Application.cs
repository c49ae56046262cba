// Stand-in for Unity's engine (UnityEngine): Application, the device's settings and paths.
// The player sets persistentDataPath; the defaults answer as an Android device.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }

    public enum SystemLanguage { Chinese = 6, English = 10, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static partial class Application
    {
        static string s_PersistentDataPath;

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityGamePersistentData");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isEditor { get; set; }
        public static bool isPlaying { get { return true; } }

        // Nothing is opened; the URL is logged. As on a device, the page sends the application to the
        // background and the user comes back to it.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            EngineHost.ApplicationPause(true);
            EngineHost.ApplicationPause(false);
        }

        public static bool IsQuitRequested { get; private set; }
        public static event Action QuitRequested;

        public static void Quit()
        {
            IsQuitRequested = true;
            if (QuitRequested != null) QuitRequested();
        }
    }
}
