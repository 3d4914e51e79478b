/*
 * Serves as the base for collections of rankable items. Both constructors add an ascending sort on
 * Rank for the given entity. MoveUp, MoveDown, MoveTop and MoveBottom find the item's index and
 * pass it to Move. Move ignores moves to the same place or out of range; otherwise it shifts the
 * item and writes each position back as a rank.
 */
using System;
using System.Linq;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A child collection whose items are ordered by their rank (RankAttributes.Rank): it loads
    /// them in that order, and a move renumbers the items 1, 2, 3... in their new order.
    /// </summary>
    public abstract class RankableBusinessObjectCollection<T> : BusinessObjectCollection<T>, IRankableBusinessObjectCollection
        where T : BusinessObject, IRankableObject
    {
        protected RankableBusinessObjectCollection(Enum entity, Context context = null)
            : base(context)
        {
            // The entity names the table the rank column is sorted under.
            SortDescriptor.Add(entity, RankAttributes.Rank, SortOrder.Ascending);
        }

        protected RankableBusinessObjectCollection(Enum entity, BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            SortDescriptor.Add(entity, RankAttributes.Rank, SortOrder.Ascending);
        }

        /// <summary>
        /// The rank that follows the highest one of the collection (1 when it is empty).
        /// </summary>
        public int NextRank()
        {
            // Example: ranks 1, 2 and 5 give 6, because gaps are not filled.
            return this.Count == 0 ? 1 : this.Max(x => x.Rank) + 1;
        }

        public void MoveUp(IRankableObject businessObject)
        {
            // An object that is not a T makes the cast throw. An item not in the list gives -1,
            // and then nothing moves.
            int index = IndexOf((T)businessObject);
            if (index > 0)
                Move(businessObject, index, index - 1);
        }

        public void MoveDown(IRankableObject businessObject)
        {
            int index = IndexOf((T)businessObject);
            // An item that is already last, or not found, is not moved.
            if (index >= 0 && index < Count - 1)
                Move(businessObject, index, index + 1);
        }

        public void MoveTop(IRankableObject businessObject)
        {
            int index = IndexOf((T)businessObject);
            if (index > 0)
                Move(businessObject, index, 0);
        }

        public void MoveBottom(IRankableObject businessObject)
        {
            int index = IndexOf((T)businessObject);
            if (index >= 0 && index < Count - 1)
                Move(businessObject, index, Count - 1);
        }

        public void Move(IRankableObject businessObject, int oldIndex, int newIndex)
        {
            // Equal or out-of-range indexes return early, so the ranks are not renumbered either.
            if (oldIndex == newIndex || oldIndex < 0 || newIndex < 0 || oldIndex >= Count || newIndex >= Count)
                return;

            Move(oldIndex, newIndex);
            for (int i = 0; i < Count; i++)
            {
                // Example: A=1, B=2, C=3 with C moved to the top become C=1, A=2, B=3. Items that
                // already have the right rank are not written.
                if (this[i].Rank != i + 1)
                    this[i].Rank = i + 1;
            }
        }
    }
}
