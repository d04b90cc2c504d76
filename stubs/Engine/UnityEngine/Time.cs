// Stand-in for Unity's UnityEngine.Time: every frame lasts 1/60 s.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 60f;

        public static float deltaTime => FrameLength;
        public static float unscaledDeltaTime => FrameLength;
        internal static float time { get; set; }
        public static int frameCount { get; internal set; }
    }
}
