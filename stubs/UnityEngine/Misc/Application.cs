// Stand-in for UnityEngine.Application, Screen, Resolution, FullScreenMode, Display, Cursor, CursorMode and
// CursorLockMode (Unity engine): plain values; the data folder from GAME_DATA_PATH; OpenURL and Quit recorded.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public partial class Application
    {
        // Recorded for the host: every URL OpenURL was given, and whether Quit was called.
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested;

        // GAME_DATA_PATH if set, else a folder under the temp folder; created on first use.
        public static string persistentDataPath
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version { get { return "1.0"; } }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static bool isFocused { get { return true; } }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }

        internal static void Clear()
        {
            openedURLs.Clear();
            quitRequested = false;
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public partial struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public sealed partial class Screen
    {
        static int screenWidth = 1920;
        static int screenHeight = 1080;

        public static int width { get { return screenWidth; } }

        public static int height { get { return screenHeight; } }

        // The monitor's resolution: the main display's size.
        public static Resolution currentResolution
        {
            get { return new Resolution { width = Display.main.systemWidth, height = Display.main.systemHeight }; }
        }

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        // Takes effect at once (Unity applies it at the next frame).
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            screenWidth = width;
            screenHeight = height;
            fullScreenMode = fullscreenMode;
        }

        internal static void Clear()
        {
            screenWidth = 1920;
            screenHeight = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }

    public partial class Display
    {
        static readonly Display mainDisplay = new Display();

        public static Display main { get { return mainDisplay; } }

        public int systemWidth { get { return 1920; } }

        public int systemHeight { get { return 1080; } }
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public partial class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }

        // Nothing is drawn: the image is not kept.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }

        internal static void Clear()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }
    }
}
