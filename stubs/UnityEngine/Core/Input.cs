// Stand-in for the Unity engine: UnityEngine.Input, Touch, TouchPhase, KeyCode.
// The host sets the input of the next frame through UnityEngine.StandIn.Engine (taken in at the start of Frame()):
//   Engine.SetTouches(params Touch[])               - the touches of the next frame only;
//   Engine.SetMouse(Vector3 position, bool leftHeld) - held until changed; Down/Up are the edges;
//   Engine.PressKey(KeyCode)                         - held for one frame (Down that frame, Up the next).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
    }

    public static class Input
    {
        internal static readonly List<Touch> _touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>(), _keysPrev = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _keysNext = new HashSet<KeyCode>(), _keysPressOnce = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>(), _axesNext = new Dictionary<string, float>();
        internal static readonly List<Touch> _touchesNext = new List<Touch>();
        internal static readonly bool[] _mouseHeld = new bool[3], _mousePrev = new bool[3], _mouseNext = new bool[3];
        internal static Vector3 _mousePosition, _mousePositionNext;
        internal static string _inputString = "", _inputStringNext = "";

        public static int touchCount { get { return _touches.Count; } }
        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= _touches.Count) throw new ArgumentException("Index out of bounds.");
            return _touches[index];
        }
        public static Vector3 mousePosition { get { return _mousePosition; } }

        /// <summary>
        /// Only buttons 0 to 2 are tracked, so any other index gives false here, while Unity also
        /// reads buttons 3 to 6.
        /// </summary>
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && _mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && _mouseHeld[button] && !_mousePrev[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && !_mouseHeld[button] && _mousePrev[button]; }
        public static bool GetKeyUp(KeyCode key) { return !_keysHeld.Contains(key) && _keysPrev.Contains(key); }
        /// <summary>
        /// The name is matched against KeyCode member names without regard to case, with a lone
        /// letter or digit mapped to its key. An unknown name gives false here, while Unity throws
        /// an ArgumentException. Unity's own names such as left shift do not match here.
        /// </summary>
        public static bool GetKeyUp(string name) { return TryKey(name, out KeyCode k) && GetKeyUp(k); }
        /// <summary>
        /// An axis that was not set for this frame reads 0 here, while Unity throws an
        /// ArgumentException for an axis name that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return _axes.TryGetValue(axisName, out v) ? v : 0f; }

        static bool TryKey(string name, out KeyCode key)
        {
            if (name != null && name.Length == 1 && char.IsLetterOrDigit(name[0]))
                name = char.IsDigit(name[0]) ? "Alpha" + name : name.ToUpperInvariant();
            return Enum.TryParse(name, true, out key);
        }

        // Moves the host's input for the next frame into the current frame (called by Engine.Frame).
        internal static void BeginFrame()
        {
            _touches.Clear(); _touches.AddRange(_touchesNext); _touchesNext.Clear();
            _axes.Clear(); foreach (var kv in _axesNext) _axes[kv.Key] = kv.Value; _axesNext.Clear();
            _keysPrev.Clear(); _keysPrev.UnionWith(_keysHeld);
            _keysHeld.Clear(); _keysHeld.UnionWith(_keysNext); _keysHeld.UnionWith(_keysPressOnce);
            _keysPressOnce.Clear();
            for (int i = 0; i < 3; i++) { _mousePrev[i] = _mouseHeld[i]; _mouseHeld[i] = _mouseNext[i]; }
            _mousePosition = _mousePositionNext;
            _inputString = _inputStringNext; _inputStringNext = "";
        }

        internal static void Reset()
        {
            _touches.Clear(); _touchesNext.Clear(); _axes.Clear(); _axesNext.Clear();
            _keysHeld.Clear(); _keysPrev.Clear(); _keysNext.Clear(); _keysPressOnce.Clear();
            for (int i = 0; i < 3; i++) _mouseHeld[i] = _mousePrev[i] = _mouseNext[i] = false;
            _mousePosition = _mousePositionNext = default(Vector3);
            _inputString = _inputStringNext = "";
        }
    }

    /// <summary>
    /// Only part of Unity's KeyCode members are declared, each with Unity's value.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Comma = 44, Minus = 45, Period = 46, Slash = 47, Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, LeftCommand = 310, RightCommand = 309,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Menu = 319
    }
}
