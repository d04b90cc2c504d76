// Stand-in for Unity's UnityEngine.Time: every frame lasts 1/60 s.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60f;

        public static float deltaTime => FrameLength;
        public static float unscaledDeltaTime => FrameLength;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
