// Stand-in for UnityEngine's Input: reads the keys, mouse buttons, axes and mouse position that Host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only a few keys are listed here, and their numbers differ from Unity's, where Space is 32.
    /// </summary>
    public enum KeyCode { None, Space, UpArrow, DownArrow, C, M, F1, F2, F3, F4, F5, F6, F7, Mouse0 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<int> buttons = new HashSet<int>(), lastButtons = new HashSet<int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) { return keys.Contains(key) || (key == KeyCode.Mouse0 && buttons.Contains(0)); }
        /// <summary>
        /// Mouse0 does not read the mouse buttons here, unlike GetKey in this stub and unlike
        /// Unity.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return buttons.Contains(button) && !lastButtons.Contains(button); }
        public static Vector3 mousePosition { get { return Host.MousePosition; } }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

        internal static void EndFrame()
        {
            lastKeys.Clear(); lastKeys.UnionWith(keys);
            lastButtons.Clear(); lastButtons.UnionWith(buttons);
        }

        internal static void Reset()
        {
            keys.Clear(); lastKeys.Clear(); buttons.Clear(); lastButtons.Clear(); axes.Clear();
        }
    }
}
