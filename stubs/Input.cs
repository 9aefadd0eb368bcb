// Stand-in for the Unity engine (not Unity's code): keys as the host hands them to Engine.Tick.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Space, Escape, LeftArrow, RightArrow }

    public static class Input
    {
        private static KeyCode[] held = { }, heldBefore = { };

        internal static void Hold(KeyCode[] keys)
        {
            heldBefore = held;
            held = keys;
        }

        public static bool anyKeyDown => held.Except(heldBefore).Any();

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);

        /// <summary>"Horizontal": -1, 0 or +1 from the left and right arrows held.</summary>
        public static float GetAxis(string axisName) => axisName != "Horizontal" ? 0
            : (held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) ? 1 : 0);
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }
}
