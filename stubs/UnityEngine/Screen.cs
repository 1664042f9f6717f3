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
                // A fixed list in this stub; Unity lists the modes the display supports.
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
            QualitySettings.vSyncCount = QualitySettings.antiAliasing = 0;
            QualitySettings.SetQualityLevel(5);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Cursor
    {
        /// <summary>
        /// Empty in this stub; Unity replaces the cursor image with the texture.
        /// </summary>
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

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }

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
