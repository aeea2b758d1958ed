// Stand-in for Unity's Time: the stand-in's frame loop sets it, one fixed step a frame by default.
namespace UnityEngine
{
    public static partial class Time
    {
        internal static float s_FrameStep = 1f / 60f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Returns the raw deltaTime, while Unity's value is smoothed over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Counts simulated frame time, not real time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static float s_LevelLoadTime;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = s_LevelLoadTime = 0f;
            fixedDeltaTime = s_FrameStep = 1f / 60f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
