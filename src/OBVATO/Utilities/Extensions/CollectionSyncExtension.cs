using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Utilities.Extensions
{
    public static class CollectionSyncExtension
    {
        /// <summary>
        /// Makes the destination follow the source: each source item updates the destination item
        /// that compare matches with it, or, with create, a new item is created, updated and added.
        /// With removeUnmatched, the destination items that no source item matched are removed,
        /// and removed is called for each.
        /// </summary>
        public static void SyncFrom<S, D>(this IList<D> destination, IEnumerable<S> source, Func<S, D, bool> compare, Action<S, D> update = null, Func<S, D> create = null, Action<D> removed = null, bool removeUnmatched = false)
        {
            HashSet<D> matched = new HashSet<D>();
            foreach (S item in source)
            {
                D existing = destination.FirstOrDefault(x => compare(item, x));
                if (existing != null)
                {
                    matched.Add(existing);
                    update?.Invoke(item, existing);
                }
                else if (create != null)
                {
                    D created = create(item);
                    update?.Invoke(item, created);
                    destination.Add(created);
                    matched.Add(created);
                }
            }

            if (removeUnmatched)
            {
                foreach (D item in destination.Where(x => !matched.Contains(x)).ToList())
                {
                    destination.Remove(item);
                    removed?.Invoke(item);
                }
            }
        }

        /// <summary>
        /// Updates each destination item from the source item that compare matches with it.
        /// </summary>
        public static void SyncFrom<S, D>(this IEnumerable<D> destination, IEnumerable<S> source, Func<S, D, bool> compare, Action<S, D> update = null)
        {
            foreach (S item in source)
            {
                foreach (D match in destination.Where(x => compare(item, x)))
                {
                    update?.Invoke(item, match);
                }
            }
        }
    }
}
