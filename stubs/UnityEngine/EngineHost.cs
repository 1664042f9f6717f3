// The engine stand-in's own host API (not Unity's): what Unity's player does for a game, made callable by a
// host program or a test: build a level, register level builders for Application.LoadLevel, run frames,
// set the input for the next frame, read the log, and reset the world.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<LogEntry> log = new List<LogEntry>();

        /// <summary>
        /// Whether log messages are also written to the console.
        /// </summary>
        public static bool EchoToConsole { get; set; } = true;

        public static IReadOnlyList<LogEntry> Log
        {
            get { return log; }
        }

        /// <summary>
        /// The exceptions logged so far (those thrown by the game's callbacks among them).
        /// </summary>
        public static IEnumerable<LogEntry> Exceptions
        {
            get { return log.Where(e => e.Type == LogType.Exception); }
        }

        /// <summary>
        /// Builds objects the way a scene holds them: the components' Awake and OnEnable run when the builder
        /// returns, in the order the objects were created, after their fields have been set.
        /// </summary>
        public static void Build(Action build)
        {
            using (Engine.DeferWaking())
            {
                build();
            }
        }

        /// <summary>
        /// Registers a level under its name.
        /// </summary>
        public static void RegisterLevel(string name, Action build)
        {
            Engine.levels[name] = build;
        }

        /// <summary>
        /// Loads a registered level at once, as the player does for the first scene.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name, false);
        }

        /// <summary>
        /// Makes a prefab: an object outside the scene (never awake, updated or found) that Instantiate
        /// copies into the scene; objects parented under it belong to it.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name) { isAsset = true };
        }

        public static void Step(float deltaTime)
        {
            Engine.Frame(deltaTime);
        }

        /// <summary>
        /// Runs frames of the given length until the given unscaled time has passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float t = 0f; t < seconds - deltaTime * 0.5f; t += deltaTime)
            {
                Engine.Frame(deltaTime);
            }
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Input.keys.Add(key);
            }
            else
            {
                Input.keys.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool down)
        {
            Input.buttons[button] = down;
        }

        public static void SetMousePosition(Vector3 position)
        {
            Input.nextMousePosition = position;
        }

        public static void SetAxis(string axisName, float value)
        {
            Input.axes[axisName] = value;
        }

        public static void SetScreenSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>
        /// Destroys every object and brings time, input, player prefs, physics, screen and quality settings and the log back to
        /// their start.
        /// </summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.DeleteAll();
            Physics.Reset();
            Screen.Reset();
            AudioListener.pause = false;
            Random.seed = 0;
            log.Clear();
        }

        internal static void Write(LogType type, object message, Exception exception)
        {
            var entry = new LogEntry(type, message == null ? "Null" : message.ToString(), exception);
            log.Add(entry);
            if (EchoToConsole)
            {
                Console.WriteLine(type == LogType.Log ? entry.Message : type + ": " + entry.Message);
            }
        }
    }

    public sealed class LogEntry
    {
        public LogEntry(LogType type, string message, Exception exception)
        {
            Type = type;
            Message = message;
            Exception = exception;
        }

        public LogType Type { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }

        public override string ToString()
        {
            return Type + ": " + (Exception != null ? Exception.ToString() : Message);
        }
    }
}
