// Stand-in for Unity's Time: advanced by the stand-in's player loop by a fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        static float s_Time, s_Unscaled;
        static float s_Delta;
        public static float timeScale { get; set; } = 1f;
        public static float time { get { return s_Time; } }
        /// <summary>
        /// This is never reset on scene load here, unlike Unity, where it counts from the last
        /// level load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return s_Time; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        public static float deltaTime { get { return s_Delta * timeScale; } }
        public static float unscaledDeltaTime { get { return s_Delta; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return Engine.FrameCount; } }
        internal static void Advance(float step)
        {
            s_Delta = step;
            s_Unscaled += step;
            s_Time += step * timeScale;
        }
        internal static void Reset() { s_Time = 0f; s_Unscaled = 0f; s_Delta = 0f; timeScale = 1f; }
    }
}
