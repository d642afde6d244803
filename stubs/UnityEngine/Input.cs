// Stand-in for UnityEngine.Input (fed by EngineHost: mouse, keys, typed text, touches; no
// accelerometer), Touch, and TouchScreenKeyboard (a desktop has none: Open returns null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Input
    {
        internal static Vector3 s_MousePosition;
        internal static bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];
        internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
        internal static string s_InputString = "";

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static string inputString { get { return s_InputString; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        internal static Touch[] s_Touches = new Touch[0];

        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }

        /// <summary>
        /// KeyCode.Mouse0 to Mouse2 are true here only when the host sets them with SetKey; in
        /// Unity they follow the mouse buttons.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

        // Only "Fire1" is set up: it follows mouse button 0.
        static int Button(string buttonName)
        {
            if (buttonName != "Fire1")
                throw new ArgumentException("Input Button " + buttonName + " is not setup.");
            return 0;
        }

        public static bool GetButton(string buttonName) { return s_Mouse[Button(buttonName)]; }
        public static bool GetButtonDown(string buttonName) { return s_MouseDown[Button(buttonName)]; }
        public static bool GetButtonUp(string buttonName) { return s_MouseUp[Button(buttonName)]; }
    }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public partial class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return null; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return null; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
