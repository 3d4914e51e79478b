/*
 * Adds every item of a sequence to a set, silently skipping ones already present.
 */
using System.Collections.Generic;

namespace OBVATO.Utilities.Extensions
{
    public static class HashSetExtension
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                set.Add(item);
            }
        }
    }
}
