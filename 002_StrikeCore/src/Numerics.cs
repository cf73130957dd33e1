using System;
using System.Runtime.CompilerServices;

namespace StrikeCore
{
    /// <summary>
    /// Helper class with common math operations and helpers.
    /// Intended to centralize and streamline usage of several methods across the codebase.
    /// </summary>
    public static class Numerics
    {
        static Random rnd = new Random();
        
        /// <summary>
        /// min is checked first, so if min is above max the result is min for values below min and
        /// max otherwise. Clamp(5, 10, 0) gives 10 and Clamp(12, 10, 0) gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            //Clamps value between min and max
            if (value.CompareTo(min) < 0) return min;
            if (value.CompareTo(max) > 0) return max;
            return value;
        }

        /// <summary>
        /// Rounds toward positive infinity: 1.2 gives 2 and -1.5 gives -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }
}
