// Stand-in for the Unity engine: the game clock (scaled and unscaled), advanced by Engine each frame.
namespace UnityEngine
{
    public static class Time
    {
        // Kept in double, as Unity keeps its clocks: late in a long run a float clock would not move by a small fixed step.
        internal static double frameTime;
        static float frameDelta;

        public static float timeScale { get; set; } = 1f;
        static float fixedDelta = 0.02f;
        /// <summary>At least 0.0001, as in Unity, so a timescale of 0 stops the fixed steps instead of looping on a zero step.</summary>
        public static float fixedDeltaTime { get { return fixedDelta; } set { fixedDelta = System.Math.Max(value, 0.0001f); } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        internal static double fixedClock;
        public static float fixedTime { get { return (float)fixedClock; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float time
        {
            get { return (float)(Engine.inFixedUpdate ? fixedClock : frameTime); }
        }

        public static float deltaTime
        {
            get { return Engine.inFixedUpdate ? fixedDeltaTime : frameDelta; }
        }

        public static float realtimeSinceStartup
        {
            get { return Engine.realtime; }
        }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            frameDelta = unscaled * timeScale;
            frameTime += frameDelta;
        }
    }
}
