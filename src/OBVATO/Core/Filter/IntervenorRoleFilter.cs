/*
 * Filters matters by the actors holding one intervenor role on them. It reads business.intervenor
 * rows linked to that role through list.classification_item_link and skips rows deleted on either
 * side. The role id is fixed at construction and written into every SQL text the class builds.
 * Items are always flagged as matching and result sets are ignored. ToCriteria ORs a NOT EXISTS
 * test for the empty item with an EXISTS test over the selected actor ids.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Filter
{
    public class IntervenorRoleFilter : MultiFilter
    {
        public const string c_ReferenceRolePrefix = "refrole";

        #region constructor

        public IntervenorRoleFilter(string name, string key, int intervenorRoleId)
            : base(name, key)
        {
            IsEditable = true;

            EditableItemClassId = ClassIds.Get(typeof(Actor));

            IntervenorRoleId = intervenorRoleId;

            // Correlated subquery giving the actors that hold this role on the current matter. It
            // is built once from the constructor's role id, and only the constructor sets
            // IntervenorRoleId.
            AttributeLitteral = new Litteral($"(SELECT business.intervenor.actor_id FROM business.intervenor JOIN list.classification_item_link ON list.classification_item_link.object_id = business.intervenor.id AND list.classification_item_link.object_class_id = 192 AND list.classification_item_link.classification_item_id = {IntervenorRoleId.ToString()} WHERE business.intervenor.matter_id = indexed_data.matter.id " +
                                             " AND business.intervenor.deleted = false " +
                                             " AND list.classification_item_link.deleted = false)");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Le role de l'intervenant
        /// </summary>
        public int IntervenorRoleId { get; private set; }

        #endregion

        #region Methods

        public override bool Add(FilterItem item)
        {
            // Flagged as matching at once because SetHasMatches does nothing for this filter.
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
                // The empty item is taken to be the first item, whatever its Id; First throws if
                // Items is empty.
                FilterItem emptyItem = Items.First();
                if (emptyItem.IsSelected)
                {
                    result.Add(CreateEmptyCriteria(emptyItem), Criteria.LogicalOperartors.Or);
                }
            }

            // Others
            int[] ids = Items.Where(item => item.IsSelected == true).Select(item => item.Id).ToArray();

            if (ids.Length > 0)
            {
                // Example: role id 12 and selected actors 5 and 9 give EXISTS (...
                // classification_item_id = 12 ... actor_id IN (5,9)). This is true when actor 5 or
                // 9 holds that role on the matter and neither linking row is deleted.
                var condition = new Litteral($"EXISTS (SELECT 1 FROM business.intervenor JOIN list.classification_item_link ON list.classification_item_link.object_id = business.intervenor.id AND list.classification_item_link.object_class_id = 192 AND list.classification_item_link.classification_item_id = {IntervenorRoleId.ToString()} WHERE business.intervenor.matter_id = indexed_data.matter.id " +
                                             " AND business.intervenor.deleted = false " +
                                             $" AND list.classification_item_link.deleted = false AND business.intervenor.actor_id IN ({string.Join(",", ids)})) ");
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

        /// <summary>
        /// True only for the Employee, ExternalMatterClient and ExternalMatterResponsible role
        /// system ids; it uses no instance state.
        /// </summary>
        public static bool IsExcludedReferenceRole(int systemId)
        {
            return systemId == IntervenorRoleSystemIds.Employee || systemId == IntervenorRoleSystemIds.ExternalMatterClient || systemId == IntervenorRoleSystemIds.ExternalMatterResponsible;
        }

        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            // Matches matters where no non-deleted intervenor holds this role at all; the
            // firstItem argument is not used.
            var condition = new Litteral($"NOT EXISTS (SELECT 1 FROM business.intervenor JOIN list.classification_item_link ON list.classification_item_link.object_id = business.intervenor.id AND list.classification_item_link.object_class_id = 192 AND list.classification_item_link.classification_item_id = {IntervenorRoleId.ToString()} WHERE business.intervenor.matter_id = indexed_data.matter.id " +
                                         " AND business.intervenor.deleted = false " +
                                         " AND list.classification_item_link.deleted = false)");

            return new Criterion(null, null, condition, Criterion.Operators.Literal);
        }
        #endregion
    }
}
