// Stand-in of the Unity engine: Time (real: every frame of StandInLoop advances a fixed step of 1/60 s, scaled by
// timeScale; inside FixedUpdate deltaTime is fixedDeltaTime; the "real" clocks are the unscaled frame time, so
// runs are repeatable).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;
        internal static float s_Time;
        internal static float s_UnscaledTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_LevelLoadTime;
        internal static bool s_InFixedUpdate;

        /// <summary>
        /// Read inside FixedUpdate, Unity gives fixedTime here; this stub still gives the frame's
        /// time.
        /// </summary>
        public static float time { get { return s_Time; } }

        public static float deltaTime { get { return s_InFixedUpdate ? s_FixedDeltaTime : s_DeltaTime; } }

        /// <summary>
        /// Unity smooths this over recent frames; this stub gives the current frame's step
        /// unsmoothed.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }

        public static float unscaledTime { get { return s_UnscaledTime; } }

        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }

        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : (value > 100f ? 100f : value); }
        }

        internal static void BeginFrame()
        {
            s_UnscaledDeltaTime = FrameStep;
            s_DeltaTime = FrameStep * s_TimeScale;
            s_UnscaledTime += s_UnscaledDeltaTime;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_LevelLoadTime = 0f;
            s_InFixedUpdate = false;
        }
    }
}
