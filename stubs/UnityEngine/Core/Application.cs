// Stand-in for the Unity engine: Application (data folders from settings, frame rate, quit, screenshots).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Setting: the environment variable UNITY_PERSISTENT_DATA_PATH names the folder; by
        /// default "data" under the working folder. The start may also set it.</summary>
        public static string persistentDataPath { get; set; } =
            Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? "data");

        /// <summary>Setting: UNITY_DATA_PATH; by default the folder of the program.</summary>
        public static string dataPath { get; set; } =
            Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? AppContext.BaseDirectory);

        public static int targetFrameRate { get; set; } = -1;

        public static bool isPlaying
        {
            get { return !Engine.hasQuit; }
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }

        /// <summary>Nothing is drawn, so the screenshot is a blank 1x1 PNG.</summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.GetFullPath(filename), Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGD4DwABBAEAwS2OUAAAAABJRU5ErkJggg=="));
        }
    }
}
