using System;
using System.Collections.Generic;

namespace OBVATO.Utilities.Extensions
{
    public static class ListExtension
    {
        /// <summary>
        /// The items in order, keeping only the first of those that share a key.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seen = new HashSet<TKey>();
            foreach (TSource item in source)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
