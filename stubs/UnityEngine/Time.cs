// Stand-in for Unity's engine (UnityEngine): Time. Game time advances EngineHost.FrameStep per
// frame (scaled by timeScale); the unscaled clock also stands in for real time, so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static float t, ut, scale = 1f;
        internal static int frames;

        public static float time { get { return t; } }
        public static float deltaTime { get { return EngineHost.FrameStep * scale; } }
        public static float unscaledDeltaTime { get { return EngineHost.FrameStep; } }
        public static float realtimeSinceStartup { get { return ut; } }
        public static float unscaledTime { get { return ut; } }
        public static float timeScale { get { return scale; } set { scale = value; } }
    }
}
