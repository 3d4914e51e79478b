/*
 * Compares two arrays item by item, in order, with the default equality comparer of T.
 */
using System.Collections.Generic;

namespace OBVATO.Utilities.Extensions
{
    public static class ArrayExtension
    {
        /// <summary>
        /// Whether both arrays hold the same items in the same order.
        /// </summary>
        public static bool Matches<T>(this T[] current, T[] compareTo)
        {
            if (current == null || compareTo == null)
            {
                // Two nulls match; a null against any array, even an empty one, does not.
                return current == compareTo;
            }
            if (current.Length != compareTo.Length)
            {
                return false;
            }
            // For a reference type without its own Equals, items match only when they are the same
            // instances.
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < current.Length; i++)
            {
                if (!comparer.Equals(current[i], compareTo[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
