using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace OBVATO.Utilities.Extensions
{
	public static class EnumerableExtension
	{
        /// <summary>
        /// Builds every block at once, and the last block holds the remainder. For example, 7 items
        /// with blockSize 3 give blocks of 3, 3 and 1. Empty input gives no blocks.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Partition<T>(this IEnumerable<T> input, int blockSize)
        {
            List<List<T>> result = new List<List<T>>();
            for (int i = 0, count = input.Count(); i * blockSize < count; i++)
            {
                result.Add(input.Skip(i * blockSize).Take(blockSize).ToList());
            }

            return result;
        }

        /// <summary>
        /// A null list of patterns matches nothing. Otherwise this returns true at the first
        /// pattern that matches.
        /// </summary>
        public static bool IsMatch(this IEnumerable<Regex> regexes, string input)
        {
            if (regexes == null)
            {
                return false;
            }

            foreach (Regex regex in regexes)
            {
                if (regex.IsMatch(input))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the item unless it is null.
        /// </summary>
        public static void AddIfNotNull<T>(this ICollection<T> collection, T item) where T : class
        {
            if (item != null)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// The items in a collection that also tells when a property of one of them changes.
        /// </summary>
        public static ObservableItemCollection<T> ToObservableItemCollection<T>(this IEnumerable<T> items) where T : System.ComponentModel.INotifyPropertyChanged
        {
            return new ObservableItemCollection<T>(items);
        }

        /// <summary>
        /// True when the very instance item is in the list (reference identity, not Equals).
        /// </summary>
        public static bool ContainsReference<T>(this IEnumerable<T> source, object item)
        {
            return source.Any(x => ReferenceEquals(x, item));
        }

    }
}
