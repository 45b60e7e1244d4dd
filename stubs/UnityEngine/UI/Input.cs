// Stand-in for the Unity engine: input read from the console devices.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        /// <summary>Key changes waiting for the coming frames: [0] is applied at the next BeginFrame.</summary>
        static readonly List<List<KeyValuePair<KeyCode, bool>>> changes = new List<List<KeyValuePair<KeyCode, bool>>>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3? mouse;

        /// <summary>Called by Engine at the start of each frame.</summary>
        internal static void BeginFrame()
        {
            ConsoleDevice.ExecuteQueued();
            pressed.Clear();
            if (changes.Count == 0)
                return;
            foreach (KeyValuePair<KeyCode, bool> change in changes[0])
            {
                if (change.Value && held.Add(change.Key))
                    pressed.Add(change.Key);
                else if (!change.Value)
                    held.Remove(change.Key);
            }
            changes.RemoveAt(0);
        }

        /// <summary>Presses or releases the key at the start of the frame that many frames ahead (0 = the next).</summary>
        internal static void ChangeKey(KeyCode key, bool down, int framesAhead)
        {
            while (changes.Count <= framesAhead)
                changes.Add(new List<KeyValuePair<KeyCode, bool>>());
            changes[framesAhead].Add(new KeyValuePair<KeyCode, bool>(key, down));
        }

        internal static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static Vector3 mousePosition
        {
            get { return mouse ?? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); }
            internal set { mouse = value; }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return GetKeyDown(ButtonKey(buttonName));
        }

        static KeyCode ButtonKey(string buttonName)
        {
            switch (buttonName)
            {
                case "Submit":
                    return KeyCode.Return;
                case "Cancel":
                    return KeyCode.Escape;
                default:
                    return KeyCode.None;
            }
        }

        /// <summary>The value last set by the console's axis command, 0 otherwise.</summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }
}
