// Stand-in of the Unity engine: Input (plain: no device exists, so no key or button is down and no joystick is
// connected; an axis reads 0 unless a test sets it with the stand-in hook below). Never throws for an unknown name.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static Input()
        {
            StandInLoop.Resetting += ResetInput;
        }

        public static Vector3 mousePosition { get { return new Vector3(); } }

        public static Vector3 acceleration { get { return new Vector3(); } }

        public static bool anyKey { get { return false; } }

        public static bool anyKeyDown { get { return false; } }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(string name)
        {
            return false;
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
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static string[] GetJoystickNames()
        {
            return new string[0];
        }

        // ---- Stand-in hooks (not in Unity), for tests and the player ----

        public static void SetAxis(string axisName, float value)
        {
            if (axisName != null)
                axes[axisName] = value;
        }

        // Back to no device input at all (also done by StandInLoop.Reset).
        public static void ResetInput()
        {
            axes.Clear();
        }
    }
}
