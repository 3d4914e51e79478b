/*
 * Builds matter search criteria from a chosen list of actors. A matter matches when the
 * indexed_data.matter_actor table links it to any selected actor. Items are always treated as
 * having matches, so result sets never update them. ToCriteria ORs an optional NOT EXISTS test for
 * the empty item with an EXISTS test over the selected ids, and CustomAssignees must be set before
 * ToCriteria for the empty test to add anything.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Impliqué dans l'affaire
    /// </summary>
    public class ImpliquedMatterFilter : MultiFilter
    {
        #region constructor

        public ImpliquedMatterFilter(string name, string key)
            : base(name, key)
        {
            IsEditable = false;
            EditableItemClassId = ClassIds.Get(typeof(Actor));
            // Correlated subquery listing the actor ids of the current indexed_data.matter row, so
            // the attribute stands for a set of actors per matter rather than a single column.
            AttributeLitteral = new Litteral($"(SELECT indexed_data.matter_actor.actor_id FROM indexed_data.matter_actor  WHERE indexed_data.matter_actor.matter_id = indexed_data.matter.id) ");
        }
        #endregion

        #region prop

        /// <summary>
        /// Actor ids used only by the empty item's criterion; null or empty makes that criterion
        /// add no condition.
        /// </summary>
        public int[] CustomAssignees { get; set; }
        #endregion

        #region Methods

        public override bool Add(FilterItem item)
        {
            // Every added item is flagged as matching up front, since SetHasMatches below ignores
            // the results and never sets it.
            item.HasMatches = true;
            return base.Add(item);
        }

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria result = new Criteria();

            // Empty item
            if (AllowEmptyItem)
            {
                // The empty item is found by its Id of -1 rather than by position; if no item has
                // that id, no empty condition is added.
                FilterItem emptyItem = Items.FirstOrDefault(x => x.Id == -1);
                if (emptyItem != null && emptyItem.IsSelected)
                {
                    result.Add(CreateEmptyCriteria(emptyItem), Criteria.LogicalOperartors.Or);
                }
            }

            // Others
            int[] ids = Items.Where(item => item.IsSelected == true).Select(item => item.Id).ToArray();

            if (ids.Length > 0)
            {
                // Example: selected ids 3 and 8 give EXISTS (... actor_id IN (3,8)), which is true
                // for a matter linked to either actor.
                var condition = new Litteral($"EXISTS (SELECT 1 FROM indexed_data.matter_actor  WHERE indexed_data.matter_actor.matter_id = indexed_data.matter.id AND indexed_data.matter_actor.actor_id IN ({ string.Join(",", ids) })) ");
                result.Add(new Criterion(null, null, condition, Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
            }

            return result;
        }

        public override bool HasMatches
        {
            get { return true; }
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
        }
        #endregion

        #region Protected Methods
        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            Criteria result = new Criteria();
            if (CustomAssignees != null && CustomAssignees.Length > 0)
            {
                // Matches matters linked to none of the CustomAssignees; the firstItem argument is
                // not used.
                var condition = new Litteral($"NOT EXISTS (SELECT 1 FROM indexed_data.matter_actor  WHERE indexed_data.matter_actor.matter_id = indexed_data.matter.id AND indexed_data.matter_actor.actor_id IN ({ string.Join(",", CustomAssignees) })) ");
                result.Add(new Criterion(null, null, condition, Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
            }

            return result;
        }
        #endregion
    }
}
