// Stand-in for Unity's Screen, Cursor, QualitySettings and RenderSettings (Unity is not part of this
// program): they keep the values the game sets and answer what it asks; no cursor is drawn, so none is kept.
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static bool fullScreen { get; set; }
        public static bool lockCursor { get; set; }

        public static Resolution[] resolutions
        {
            get
            {
                return new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
            }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1024, 768, false);
            QualitySettings.Reset();
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public static class QualitySettings
    {
        private static int level = 5;
        private static readonly int[] vSyncCounts = new int[6];
        private static readonly int[] antiAliasings = new int[6];

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        /// <summary>
        /// Each quality level keeps its own V-Sync and anti-aliasing: these are the current level's, and
        /// setting another level brings in that level's values.
        /// </summary>
        public static int vSyncCount
        {
            get { return vSyncCounts[level]; }
            set { vSyncCounts[level] = value; }
        }

        public static int antiAliasing
        {
            get { return antiAliasings[level]; }
            set { antiAliasings[level] = value; }
        }

        internal static void Reset()
        {
            System.Array.Clear(vSyncCounts);
            System.Array.Clear(antiAliasings);
            level = 5;
        }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            SetQualityLevel(index);
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
}
