// Stand-in for Unity's Input (UnityEngine): keys and the mouse button, set by the host from the player's touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Keypad8 }

    public static class Input
    {
        static readonly HashSet<int> buttons = new HashSet<int>();
        static KeyCode pressed;
        static int pressedFrame = -1;

        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }

        public static bool GetKeyDown(KeyCode key) { return key == pressed && Time.frameCount == pressedFrame; }

        public static bool GetMouseButton(int button) { return buttons.Contains(button); }

        /// <summary>Holds or releases a mouse button (host and tests).</summary>
        public static void SetMouseButton(int button, bool held)
        {
            if (held) buttons.Add(button);
            else buttons.Remove(button);
        }

        /// <summary>Presses a key for the next frame only (host and tests).</summary>
        public static void PressKey(KeyCode key)
        {
            pressed = key;
            pressedFrame = Time.frameCount + 1;
        }

        internal static void Clear()
        {
            buttons.Clear();
            pressed = KeyCode.None;
        }
    }
}
