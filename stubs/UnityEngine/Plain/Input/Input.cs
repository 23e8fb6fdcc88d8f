// Stand-in of the Unity engine: Input (plain: no device exists, so no key, button or axis is down and no joystick is
// connected unless a test sets one with the stand-in hooks below). Never throws for an unknown name.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // A pressed or released control: held, and the edges of the last change. An edge counts during the frame
        // in which it is first read.
        private sealed class Control
        {
            public bool Held;
            public bool DownPending;
            public bool UpPending;
            public int DownFrame = -1;
            public int UpFrame = -1;

            public void Set(bool down)
            {
                if (down == Held)
                    return;
                Held = down;
                if (down)
                {
                    DownPending = true;
                    DownFrame = -1;
                }
                else
                {
                    UpPending = true;
                    UpFrame = -1;
                }
            }

            public bool Down()
            {
                return Edge(ref DownPending, ref DownFrame);
            }

            public bool Up()
            {
                return Edge(ref UpPending, ref UpFrame);
            }

            private static bool Edge(ref bool pending, ref int frame)
            {
                int now = StandInLoop.Frame;
                if (pending)
                {
                    pending = false;
                    frame = now;
                    return true;
                }
                return frame == now;
            }
        }

        private static readonly Dictionary<KeyCode, Control> keys = new Dictionary<KeyCode, Control>();
        private static readonly Dictionary<string, Control> namedKeys = new Dictionary<string, Control>();
        private static readonly Dictionary<int, Control> mouseButtons = new Dictionary<int, Control>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static string[] joystickNames = new string[0];
        private static Vector3 mouse;
        private static Vector3 accel;

        static Input()
        {
            StandInLoop.Resetting += ResetInput;
        }

        public static Vector3 mousePosition { get { return mouse; } }

        public static Vector3 acceleration { get { return accel; } }

        public static bool anyKey
        {
            get
            {
                foreach (Control c in keys.Values) if (c.Held) return true;
                foreach (Control c in namedKeys.Values) if (c.Held) return true;
                foreach (Control c in mouseButtons.Values) if (c.Held) return true;
                return false;
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                bool any = false;
                foreach (Control c in keys.Values) any |= c.Down();
                foreach (Control c in namedKeys.Values) any |= c.Down();
                foreach (Control c in mouseButtons.Values) any |= c.Down();
                return any;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            Control c;
            return keys.TryGetValue(key, out c) && c.Held;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            Control c;
            return keys.TryGetValue(key, out c) && c.Down();
        }

        public static bool GetKeyUp(KeyCode key)
        {
            Control c;
            return keys.TryGetValue(key, out c) && c.Up();
        }

        public static bool GetKeyDown(string name)
        {
            Control c;
            return name != null && namedKeys.TryGetValue(name, out c) && c.Down();
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axisName != null && axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        public static bool GetMouseButton(int button)
        {
            Control c;
            return mouseButtons.TryGetValue(button, out c) && c.Held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            Control c;
            return mouseButtons.TryGetValue(button, out c) && c.Down();
        }

        public static bool GetMouseButtonUp(int button)
        {
            Control c;
            return mouseButtons.TryGetValue(button, out c) && c.Up();
        }

        public static string[] GetJoystickNames()
        {
            return (string[])joystickNames.Clone();
        }

        // ---- Stand-in hooks (not in Unity), for tests and the player ----

        public static void SetKey(KeyCode key, bool down)
        {
            Get(keys, key).Set(down);
        }

        // A key by its name, as GetKeyDown(string) reads it (e.g. "`").
        public static void SetKey(string name, bool down)
        {
            if (name != null)
                Get(namedKeys, name).Set(down);
        }

        public static void SetMouseButton(int button, bool down)
        {
            Get(mouseButtons, button).Set(down);
        }

        public static void SetAxis(string axisName, float value)
        {
            if (axisName != null)
                axes[axisName] = value;
        }

        public static void SetMousePosition(Vector3 position)
        {
            mouse = position;
        }

        public static void SetAcceleration(Vector3 value)
        {
            accel = value;
        }

        public static void SetJoystickNames(params string[] names)
        {
            joystickNames = names == null ? new string[0] : (string[])names.Clone();
        }

        // Back to no device input at all (also done by StandInLoop.Reset).
        public static void ResetInput()
        {
            keys.Clear();
            namedKeys.Clear();
            mouseButtons.Clear();
            axes.Clear();
            joystickNames = new string[0];
            mouse = new Vector3();
            accel = new Vector3();
        }

        private static Control Get<TKey>(Dictionary<TKey, Control> table, TKey key)
        {
            Control c;
            if (!table.TryGetValue(key, out c))
            {
                c = new Control();
                table[key] = c;
            }
            return c;
        }
    }
}
