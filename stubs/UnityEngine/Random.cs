// Stand-in for the Unity engine (UnityEngine): Random, a seedable pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        private static int _seed = System.Environment.TickCount;
        private static System.Random _random = new System.Random(_seed);

        public static int seed
        {
            get { return _seed; }
            set
            {
                _seed = value;
                _random = new System.Random(value);
            }
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }

        /// <summary>An int in [min, max), max excluded; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }
    }
}
