// Stand-in for Unity's UnityEngine.Time: frame and fixed-step clocks advanced by Engine.Step with a fixed frame delta.
namespace UnityEngine
{
    public static class Time
    {
        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_FixedTime;
        private static float s_DeltaTime;
        private static float s_UnscaledDeltaTime;
        private static float s_FixedDeltaTime = 0.02f;
        private static float s_TimeScale = 1f;
        private static int s_FrameCount;

        // Set while FixedUpdate and the physics step run: time and deltaTime then read the fixed clock.
        internal static bool s_InFixedStep;

        public static float time
        {
            get { return (float)timeAsDoubleInternal; }
        }

        internal static double timeAsDoubleInternal
        {
            get { return s_InFixedStep ? s_FixedTime : s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float fixedTime
        {
            get { return (float)s_FixedTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale can't be negative.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        // The stand-in's clock is simulated: real time is the unscaled frame time.
        public static float realtimeSinceStartup
        {
            get { return (float)s_UnscaledTime; }
        }

        internal static void BeginFrame(float frameDelta)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = frameDelta;
            s_DeltaTime = frameDelta * s_TimeScale;
            s_UnscaledTime += frameDelta;
            s_Time += s_DeltaTime;
        }

        // Whether another fixed step is due before the frame's time; advances the fixed clock if so.
        internal static bool NextFixedStep()
        {
            if (s_FixedTime + s_FixedDeltaTime > s_Time + 1e-7)
            {
                return false;
            }
            s_FixedTime += s_FixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FixedDeltaTime = 0.02f;
            s_TimeScale = 1f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }
    }
}
