// Stand-in for Unity's Application (Unity is not part of this program): levels are the builders the host
// registers (EngineHost.RegisterLevel); a load runs at the end of the frame (an asynchronous one a frame
// later at the earliest), clearing the level's objects unless additive.
namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        public static bool isEditor
        {
            get { return false; }
        }
        public static int targetFrameRate { get; set; }
        public static bool isQuitting { get; private set; }

        public static void LoadLevel(string name)
        {
            Engine.Queue(new AsyncOperation { levelName = name });
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.Queue(new AsyncOperation { levelName = name, additive = true });
        }

        /// <summary>
        /// Loads in the background: the level comes at the end of the next frame at the earliest, and
        /// until then progress is below 1.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.Queue(new AsyncOperation { levelName = name, firstFrame = Time.frameCount + 1 });
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.Queue(new AsyncOperation { levelName = name, additive = true, firstFrame = Time.frameCount + 1 });
        }

        public static void Quit()
        {
            isQuitting = true;
        }

        internal static void Reset()
        {
            loadedLevelName = null;
            isQuitting = false;
        }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal string levelName;
        internal bool additive;
        /// <summary>The first frame at whose end the level may come.</summary>
        internal int firstFrame;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
