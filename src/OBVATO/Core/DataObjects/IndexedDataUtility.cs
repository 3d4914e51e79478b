/*
 * Turns a collection of classification links into int arrays for indexed data: one array of
 * definition ids and one of item ids. Both return null, not an empty array, when the collection
 * has no links.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class IndexedDataUtility
    {
        /// <summary>
        /// Duplicate definition ids are merged through the HashSet. For example, links to items in
        /// definitions 2, 2 and 4 give {2, 4}, in no fixed order.
        /// </summary>
        public static int[] AddClassificationDefIds(ClassificationItemLinkCollection classifications)
        {
            int[] ids = null;
            if (classifications.Count > 0)
            {
                HashSet<int> defIds = new HashSet<int>();
                foreach (ClassificationItemLink classLink in classifications)
                {
                    defIds.Add(classLink.ClassificationItem.ClassificationDefId);
                }
                ids = defIds.ToArray();
            }
            return ids;
        }

        /// <summary>
        /// Returns one item id per link, in collection order, with duplicates kept; links to items
        /// 5 and 7 give [5, 7].
        /// </summary>
        public static int[] AddClassificationItemIds(ClassificationItemLinkCollection classifications)
        {
            int[] ids = null;
            int count = classifications.Count;
            if (count > 0)
            {
                ids = new int[count];
                for (int i=0; i<count; i++)
                {
                    ids[i] = classifications[i].ClassificationItemId;
                }
            }
            return ids;
        }

    }
}
