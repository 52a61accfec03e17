// Stand-in for the Unity engine's Input: no key or mouse button is pressed unless the host or a test
// presses it; GetKeyDown holds for the one frame after the press.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        [ModuleInitializer]
        internal static void Hook() => Engine.FrameEnd += () => down.Clear();

        // Stand-in setters for the host and tests (mouse buttons are KeyCode.Mouse0..Mouse6).
        public static void PressKey(KeyCode key) { if (held.Add(key)) down.Add(key); }
        public static void ReleaseKey(KeyCode key) => held.Remove(key);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        // Engine key names: "a", "]", "return", "left shift", "f1", ...
        static KeyCode KeyFromName(string name)
        {
            if (name.Length == 1) return (KeyCode)char.ToLowerInvariant(name[0]);
            if (Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
