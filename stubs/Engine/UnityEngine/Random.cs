// Stand-in for Unity's UnityEngine.Random: one seedable generator for the whole program.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>
        /// From 0 up to 1.
        /// </summary>
        public static float value => (float)_random.NextDouble();

        /// <summary>
        /// The maximum is never returned here, unlike Unity's inclusive Range.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * System.MathF.PI);
                float radius = System.MathF.Sqrt((float)_random.NextDouble());
                return new Vector2(System.MathF.Cos(angle) * radius, System.MathF.Sin(angle) * radius);
            }
        }
    }
}
