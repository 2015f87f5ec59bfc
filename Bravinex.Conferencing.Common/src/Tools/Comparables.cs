using System;

namespace Bravinex.Conferencing.Common.Tools
{
    public static class Comparables
    {
        /// <summary>
        /// The value kept within min and max, so 5.Clamp(0, 3) gives 3.
        /// </summary>
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            return value.CompareTo(max) > 0 ? max : value;
        }
    }
}
