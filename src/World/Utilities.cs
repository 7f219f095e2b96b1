/*
 * Small shared helpers: random long and float extensions, flooring and clamped interpolation, a
 * List subclass with copy and tail-slice methods, and a static pool that hands out int arrays by
 * size until ResetCache makes them reusable.
 */
using System.Collections.Generic;

namespace Braroria
{
    public static class RandomExtensions
    {
        public static float NextFloat(this System.Random random)
        {
            // In [0, 1), as NextDouble gives.
            return (float)random.NextDouble();
        }

        public static long NextLong(this System.Random random)
        {
            // Each Next call gives 31 random bits. The three terms land at bits 32-62, 1-31 and
            // 0-30 and are XORed, so bit 63 is never set and the result is never negative.
            return ((long)random.Next() << 32) ^ ((long)random.Next() << 1) ^ random.Next();
        }
    }

    public static class LairMaths
    {
        public static int FloorDouble(double value)
        {
            // Rounds toward negative infinity: -0.5 gives -1, where a plain cast would give 0.
            return (int)System.Math.Floor(value);
        }

        /// <summary>
        /// Where value sits between min and max, as 0..1.
        /// </summary>
        public static float ProportionalOffset(float value, float min, float max)
        {
            // Equal bounds return 0 instead of dividing by zero.
            if (max == min)
                return 0;
            float offset = (value - min) / (max - min);
            // Value 15 between 10 and 20 gives 0.5, 25 gives 1 and 5 gives 0; with min above max
            // the scale runs backwards.
            return offset < 0 ? 0 : (offset > 1 ? 1 : offset);
        }
    }

    /// <summary>
    /// A list kept and refilled rather than rebuilt.
    /// </summary>
    public class CachedList<T> : List<T>
    {
        public CachedList<T> Clone()
        {
            CachedList<T> copy = new CachedList<T>();
            copy.AddRange(this);
            return copy;
        }

        public T[] ToArray(int start)
        {
            // A start equal to Count gives an empty array; a start past Count or below 0 makes
            // GetRange throw.
            return GetRange(start, Count - start).ToArray();
        }
    }

    /// <summary>
    /// Hands out int arrays by size; ResetCache makes every array handed out reusable.
    /// </summary>
    public static class IntCache
    {
        static Dictionary<int, List<int[]>> arrays = new Dictionary<int, List<int[]>>();
        /// <summary>
        /// Per size, the number of arrays handed out since the last reset, which is also the index
        /// of the next one to return.
        /// </summary>
        static Dictionary<int, int> used = new Dictionary<int, int>();

        public static int[] GetCachedArray(int size)
        {
            List<int[]> list;
            if (!arrays.TryGetValue(size, out list))
            {
                list = new List<int[]>();
                arrays[size] = list;
                used[size] = 0;
            }
            int count = used[size];
            if (count == list.Count)
                list.Add(new int[size]);
            used[size] = count + 1;
            return list[count];
        }

        /// <summary>
        /// Arrays are kept and not cleared, so callers get old contents and must overwrite them.
        /// After two calls for size 16 and a reset, the next call returns the first array again.
        /// </summary>
        public static void ResetCache()
        {
            List<int> sizes = new List<int>(used.Keys);
            foreach (int size in sizes)
                used[size] = 0;
        }
    }
}
