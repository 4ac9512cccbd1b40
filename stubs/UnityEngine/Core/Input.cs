// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and KeyCode (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these keys exist here, with the same numbers as in Unity's KeyCode.
        /// </summary>
        None = 0, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306
    }

    public static class Input
    {
        internal static Vector2 fedMouse;
        internal static readonly bool[] fedButtons = new bool[3];
        internal static readonly HashSet<KeyCode> fedKeys = new HashSet<KeyCode>();
        internal static Touch[] fedTouches = new Touch[0];
        internal static bool touchesFed;

        static Vector3 mouse;
        static readonly bool[] buttons = new bool[3], prevButtons = new bool[3];
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
        static Touch[] current = new Touch[0];

        /// <summary>
        /// Input state changes only when this copies the fed values, unlike Unity, which reads the
        /// devices every frame.
        /// </summary>
        internal static void BeginFrame()
        {
            mouse = fedMouse;
            for (int i = 0; i < 3; i++) { prevButtons[i] = buttons[i]; buttons[i] = fedButtons[i]; }
            prevKeys = keys;
            keys = new HashSet<KeyCode>(fedKeys);
            if (!touchesFed)
            {
                var l = new List<Touch>();
                foreach (var t in fedTouches)
                    if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                        l.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
                fedTouches = l.ToArray();
            }
            touchesFed = false;
            current = fedTouches;
            // As Unity's Input.simulateMouseWithTouches (on by default): the first touch also moves the mouse and holds button 0.
            if (current.Length > 0)
            {
                mouse = current[0].position;
                buttons[0] = current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled;
            }
        }

        internal static void Reset()
        {
            fedMouse = Vector2.zero;
            mouse = Vector3.zero;
            for (int i = 0; i < 3; i++) fedButtons[i] = buttons[i] = prevButtons[i] = false;
            fedKeys.Clear();
            keys.Clear();
            prevKeys.Clear();
            fedTouches = current = new Touch[0];
            touchesFed = false;
        }

        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !prevButtons[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && prevButtons[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !prevKeys.Contains(key);
        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();
    }
}
