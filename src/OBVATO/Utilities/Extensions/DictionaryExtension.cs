/*
 * Compares two dictionaries by content: both null counts as equal, exactly one null does not, and
 * otherwise the counts must match and every key of current must be found in compareTo with an
 * equal value.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Utilities.Extensions
{
	public static class DictionaryExtension
	{
        public static bool Matches<K, V>(this Dictionary<K, V> current, Dictionary<K, V> compareTo)
        {
            if (current == null && compareTo == null)
            {
                return true;
            }

            if (current == null && compareTo != null)
            {
                return false;
            }

            if (current != null && compareTo == null)
            {
                return false;
            }

            // With equal counts, checking only that each key of current is in compareTo is enough
            // to show both hold the same key set.
            if (current.Count != compareTo.Count)
            {
                return false;
            }

            foreach (KeyValuePair<K, V> pair in current)
            {
                if (!compareTo.ContainsKey(pair.Key))
                {
                    return false;
                }

                // The static object.Equals treats two null values as equal and otherwise uses the
                // value type's own Equals override.
                if (!Equals(pair.Value, compareTo[pair.Key]))
                {
                    return false;
                }
            }

            return true;
        }

    }
}
