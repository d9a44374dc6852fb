// The engine stand-in: Time follows the driver's fixed frame time; timeScale scales game time.
namespace UnityEngine
{
    public static class Time
    {
        static double s_Time, s_Unscaled, s_SinceLevel;
        static float s_Delta, s_UnscaledDelta;
        static float s_TimeScale = 1f;

        internal static void ResetClock()
        {
            s_Time = s_Unscaled = s_SinceLevel = 0; s_Delta = s_UnscaledDelta = 0; s_TimeScale = 1f; frameCount = 0;
        }
        internal static void Advance(float frame)
        {
            s_UnscaledDelta = frame;
            s_Delta = frame * s_TimeScale;
            s_Unscaled += frame;
            s_Time += s_Delta;
            s_SinceLevel += s_Delta;
            frameCount++;
        }
        internal static void LevelLoaded() { s_SinceLevel = 0; }

        public static float time { get { return (float)s_Time; } }
        public static double timeAsDouble { get { return s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float smoothDeltaTime { get { return s_Delta; } }
        /// <summary>
        /// The setter ignores its value and the getter scales by timeScale, whereas Unity's
        /// fixedDeltaTime is a settable, unscaled interval.
        /// </summary>
        public static float fixedDeltaTime { get { return StandIn.Engine.FrameTime * s_TimeScale; } set { } }
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)s_SinceLevel; } }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { if (value < 0) throw new System.ArgumentException("Time.timeScale is out of range."); s_TimeScale = value; }
        }
    }
}
