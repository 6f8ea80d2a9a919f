// Stand-in for UnityEngine.Random (Unity engine): Range and insideUnitSphere over a System.Random.
namespace UnityEngine
{
    public static partial class Random
    {
        private static readonly System.Random generator = new System.Random();

        // Integer range: min inclusive, max exclusive (min itself when the range is empty).
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return minInclusive + generator.Next(maxExclusive - minInclusive);
            }
            if (minInclusive > maxExclusive)
            {
                return maxExclusive + 1 + generator.Next(minInclusive - maxExclusive);
            }
            return minInclusive;
        }

        // Float range: both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = (float)generator.NextDouble();
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // A uniformly random point inside the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
