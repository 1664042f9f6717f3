// Stand-in for Unity's Input (Unity is not part of this program): keys, mouse buttons, the mouse position
// and the axes the game reads, as the host sets them for the next frame (EngineHost).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
        internal static readonly bool[] buttons = new bool[3];
        private static readonly bool[] previousButtons = new bool[3];
        private static readonly bool[] frameButtons = new bool[3];
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Vector3 nextMousePosition;
        private static Vector3 previousMousePosition;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key)
        {
            return frameKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return frameKeys.Contains(key) && !previousKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !frameKeys.Contains(key) && previousKeys.Contains(key);
        }

        /// <summary>
        /// Only three buttons are tracked, so an index above 2 throws IndexOutOfRangeException
        /// here, while Unity accepts further mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return frameButtons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return frameButtons[button] && !previousButtons[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !frameButtons[button] && previousButtons[button];
        }

        /// <summary>
        /// Mouse X/Y follow the mouse movement of the frame, Horizontal/Vertical the arrow and WASD keys;
        /// the host may set any axis (Mouse ScrollWheel among them).
        /// </summary>
        public static float GetAxis(string axisName)
        {
            // An axis that the host has not set and that is not listed below gives 0 in this stub,
            // unlike Unity, which throws for an axis not set up in its input manager; Horizontal
            // and Vertical jump straight to -1, 0 or 1 here with no smoothing.
            float value;
            if (axes.TryGetValue(axisName, out value))
            {
                return value;
            }
            switch (axisName)
            {
                case "Mouse X":
                    return (mousePosition.x - previousMousePosition.x) * 0.1f;
                case "Mouse Y":
                    return (mousePosition.y - previousMousePosition.y) * 0.1f;
                case "Horizontal":
                    return KeyAxis(KeyCode.RightArrow, KeyCode.D) - KeyAxis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return KeyAxis(KeyCode.UpArrow, KeyCode.W) - KeyAxis(KeyCode.DownArrow, KeyCode.S);
                default:
                    return 0f;
            }
        }

        private static float KeyAxis(KeyCode a, KeyCode b)
        {
            return GetKey(a) || GetKey(b) ? 1f : 0f;
        }

        internal static void BeginFrame()
        {
            frameKeys.Clear();
            frameKeys.UnionWith(keys);
            previousMousePosition = mousePosition;
            mousePosition = nextMousePosition;
            for (int i = 0; i < 3; i++)
            {
                frameButtons[i] = buttons[i];
            }
        }

        internal static void EndFrame()
        {
            previousKeys.Clear();
            previousKeys.UnionWith(frameKeys);
            for (int i = 0; i < 3; i++)
            {
                previousButtons[i] = frameButtons[i];
            }
            previousMousePosition = mousePosition;
        }

        internal static void Reset()
        {
            keys.Clear();
            previousKeys.Clear();
            frameKeys.Clear();
            axes.Clear();
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = previousButtons[i] = frameButtons[i] = false;
            }
            nextMousePosition = previousMousePosition = mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        A = 97, C = 99, D = 100, E = 101, F = 102, Q = 113, R = 114, S = 115, T = 116, W = 119, X = 120, Z = 122,
        Delete = 127,
        KeypadMinus = 269,
        KeypadPlus = 270,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306
    }
}
