// Stand-in for Unity's UnityEngine.Application, Time, Screen and Cursor (engine not available here).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath => Engine.DataPath;
        public static string streamingAssetsPath => Engine.DataPath + "/StreamingAssets";

        public static string persistentDataPath
        {
            get
            {
                var p = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    public static class Time
    {
        internal const float Step = 1f / 30f;
        internal static int frame;

        /// <summary>
        /// Grows only by a fixed 1/30 s per frame, unlike Unity, where time and deltaTime follow
        /// the real clock.
        /// </summary>
        public static float time => (float)(frame / 30.0);
        public static float deltaTime => Step;
        public static float smoothDeltaTime => Step;
    }

    public static class Screen
    {
        internal static int w = 1920, h = 1080;

        public static int width => w;
        public static int height => h;
        public static Resolution currentResolution => new Resolution { width = w, height = h, refreshRate = 60 };

        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate) { w = width; h = height; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
