/*
 * Finds overlapping lifetimes by comparing each item's Start–End range with every other item's
 * range through DateRange.IsTouching. The cost grows with the square of the count, and items is
 * enumerated again for every item.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTLifeTimeBO
    {
        public static bool HasBOActiveAtSameTime(IEnumerable<ILifetimeObject> items)
        {
            bool result = false;

            foreach (var item in items)
            {
                var dateRange = new DateRange(item.Start, item.End);

                // An item is excluded only when it is the same instance under !=, so two distinct
                // objects with equal dates still count as touching.
                foreach (var otherItem in items.Where(x => x != item))
                {
                    if(dateRange.IsTouching(new DateRange(otherItem.Start, otherItem.End), true, true))
                    {
                        return true;
                    }
                }
            }

            return result;
        }

        public static IEnumerable<ILifetimeObject> GetBOActiveAtSameTime(IEnumerable<ILifetimeObject> items)
        {
            // A HashSet keeps each touching item once, even when it touches several others.
            HashSet<ILifetimeObject> boTouching = new HashSet<ILifetimeObject>();

            foreach (var item in items)
            {
                var dateRange = new DateRange(item.Start, item.End);

                foreach (var otherItem in items.Where(x => x != item))
                {
                    if (dateRange.IsTouching(new DateRange(otherItem.Start, otherItem.End), true, true))
                    {
                        boTouching.Add(otherItem);
                    }
                }
            }

            return boTouching;
        }
    }
}
