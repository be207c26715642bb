// Stand-in for the Unity engine's Input (not the real engine): the host sets buttons, keys, axes and the pointer; a press shows in GetButtonDown/GetKeyDown for the next frame only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        // Buttons and keys share one table of names (case-insensitive).
        private static readonly Dictionary<string, bool> held = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        private static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// An axis never set gives 0 in this stub, unlike Unity, which throws an ArgumentException
        /// for an axis name not defined in the input settings.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

        /// <summary>
        /// A button name that was never set gives false here, where Unity throws an
        /// ArgumentException for a button not defined in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) { bool v; return held.TryGetValue(buttonName, out v) && v; }
        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }

        public static bool GetKey(string name) { return GetButton(name); }
        public static bool GetKeyDown(string name) { return GetButtonDown(name); }
        public static bool GetKeyUp(string name) { return GetButtonUp(name); }
        /// <summary>
        /// Keys read the same name table that SetButton fills, so a key counts as held only after
        /// the host sets a button under its key name, such as "left shift"; Unity reads the
        /// physical key, apart from any virtual button of that name.
        /// </summary>
        public static bool GetKey(KeyCode key) { return GetButton(KeyName(key)); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(KeyName(key)); }
        public static bool GetKeyUp(KeyCode key) { return GetButtonUp(KeyName(key)); }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && mouseUp[button]; }

        // The engine's key names: "a", "1", "space", "up", "left shift", ...
        private static string KeyName(KeyCode key)
        {
            if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return ((int)(key - KeyCode.Alpha0)).ToString();
            switch (key)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.RightArrow: return "right";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightShift: return "right shift";
                case KeyCode.LeftShift: return "left shift";
                case KeyCode.RightControl: return "right ctrl";
                case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.RightAlt: return "right alt";
                case KeyCode.LeftAlt: return "left alt";
                case KeyCode.Mouse0: return "mouse 0";
                case KeyCode.Mouse1: return "mouse 1";
                case KeyCode.Mouse2: return "mouse 2";
                default: return key.ToString().ToLowerInvariant();
            }
        }

        // ---- host setters ----

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        // A change from up to down makes GetButtonDown/GetKeyDown true until the end of the next frame; down to up likewise GetButtonUp.
        public static void SetButton(string name, bool isHeld)
        {
            bool was = GetButton(name);
            held[name] = isHeld;
            if (isHeld && !was) down.Add(name);
            if (!isHeld && was) up.Add(name);
        }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
        }

        internal static void Reset()
        {
            held.Clear();
            axes.Clear();
            EndFrame();
            for (int i = 0; i < 3; i++) mouse[i] = false;
            mousePosition = Vector3.zero;
        }
    }
}
