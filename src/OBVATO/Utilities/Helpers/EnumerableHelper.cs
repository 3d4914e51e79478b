/*
 * Lazily streams items that are fetched page by page through a callback taking a start offset and
 * a page size. Two overloads fix the number of pages from a known total count; the third keeps
 * asking until a page comes back short. Nothing is fetched until the result is enumerated, and
 * each page is requested only after the previous one has been consumed.
 */
using System;
using System.Collections.Generic;

namespace  OBVATO.Utilities.Helpers
{
    public static class EnumerableHelper
    {
        /// <summary>
        ///  Use to page records returned from the server where pages of returned records (such as 10,000 at time)
        /// </summary>
        /// <param name="getCount"></param>
        /// <param name="GetRange"></param>
        /// <param name="pageSize"></param>
        public static IEnumerable<T> Paginate<T>(Func<long> getCount, Func<uint, uint, IEnumerable<T>> GetRange, uint pageSize = 1000)
        {
            // The count is read once, when enumeration starts, not when Paginate is called.
            long count = getCount();
            // One page beyond the count is always requested: count 2500 with page size 1000 gives
            // offsets 0, 1000 and 2000, and count 2000 also gives three calls, the last at offset
            // 2000.
            int pagingIteration = (int)(count / pageSize) + 1;
            for (uint i = 0; i < pagingIteration; i++)
            {
                var range = GetRange(i * pageSize, pageSize);
                // A null page is skipped and later pages are still requested.
                if (range != null)
                {
                    foreach (T item in range)
                        yield return item;
                }
            }
        }

        /// <summary>
        /// Same paging as the first overload, with the total count given directly as the extension
        /// target.
        /// </summary>
        public static IEnumerable<T> Paginate<T>(this long count, Func<uint, uint, IEnumerable<T>> GetRange, uint pageSize = 1000)
        {
            int pagingIteration = (int)(count / pageSize) + 1;
            for (uint i = 0; i < pagingIteration; i++)
            {
                var range = GetRange(i * pageSize, pageSize);
                if (range != null)
                {
                    foreach (T item in range)
                        yield return item;
                }
            }
        }

        public static IEnumerable<T> Paginate<T>(Func<uint, uint, IEnumerable<T>> GetRange, uint pageSize = 1000)
        {
            uint i = 0;
            bool moreToDo = true;
            do
            {
                var range = GetRange(i * pageSize, pageSize);
                if (range != null)
                {
                    uint numItems = 0;
                    foreach (T item in range)
                    {
                        numItems++;
                        yield return item;
                    }
                    // A page shorter than pageSize, including an empty one, ends paging: with
                    // pageSize 1000, pages of 1000, 1000 and 400 items make three calls.
                    moreToDo = numItems == pageSize;
                    i++;
                }
                else
                {
                    // A null page stops paging at once.
                    moreToDo = false;
                }
            }
            while (moreToDo);
        }
    }
}
