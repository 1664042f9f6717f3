// Stand-in for Unity's Application (Unity is not part of this program): levels are the builders the host
// registers (EngineHost.RegisterLevel); a load runs at the end of the frame, clearing the level's objects
// unless additive.
namespace UnityEngine
{
    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static bool isEditor
        {
            get { return false; }
        }
        public static int targetFrameRate { get; set; }
        public static bool isQuitting { get; private set; }

        public static void LoadLevel(string name)
        {
            LoadLevelAsync(name);
        }

        public static void LoadLevelAdditive(string name)
        {
            LoadLevelAdditiveAsync(name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.Queue(new AsyncOperation { levelName = name });
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.Queue(new AsyncOperation { levelName = name, additive = true });
        }

        public static void Quit()
        {
            isQuitting = true;
        }

        internal static void Reset()
        {
            loadedLevel = 0;
            loadedLevelName = null;
            isQuitting = false;
        }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal string levelName;
        internal bool additive;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
