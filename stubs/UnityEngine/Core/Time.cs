// Stand-in for the Unity engine: the game clock (scaled and unscaled), advanced by Engine each frame.
namespace UnityEngine
{
    public static class Time
    {
        static float frameTime;
        static float frameDelta;

        public static float timeScale { get; set; } = 1f;
        static float fixedDelta = 0.02f;
        /// <summary>At least 0.0001, as in Unity, so a timescale of 0 stops the fixed steps instead of looping on a zero step.</summary>
        public static float fixedDeltaTime { get { return fixedDelta; } set { fixedDelta = System.Math.Max(value, 0.0001f); } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float fixedTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float time
        {
            get { return Engine.inFixedUpdate ? fixedTime : frameTime; }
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
