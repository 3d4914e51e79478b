/*
 * Yes/No filter on activities whose answer is worked out by the caller. The caller passes the ids
 * of the matching activities and the total count, and ToCriteria tests indexed_data.activity ids
 * against that list. Items are told apart by name: Yes gives In and No gives NotIn. SetHasMatches
 * clears every selection while deciding which answers can be offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Reflection;

namespace OBVATO.Core.Filter
{
    public class InvoicedAtFakeFilter : BooleanArrayINFilter
    {
        #region Fields

        private int m_TotalItems;

        private int[] m_Ids;

        #endregion

        #region Constructors

        public InvoicedAtFakeFilter(string name, string key, Enum entity, Enum attribute, int totalItems, int[] ids)
            : base(name, key, entity, attribute, false, null)
        {
            m_Ids = ids;
            m_TotalItems = totalItems;

            // Exposes the activity id under the alias invact_id; the base constructor is given
            // false, so no empty item is allowed.
            AttributeLitteral = new Litteral("indexed_data.activity.id");
            AttributeLitteralAlias = "invact_id";
        }

        #endregion

        #region Properties

        private bool AllSelected
        {
            get
            {
                if (m_Ids == null)
                    return true;

                // Example: totalItems 10 with 3 ids is not all selected; with 10 ids, or with null
                // ids, it is.
                return m_Ids.Count() == m_TotalItems;
            }
        }

        public override bool HasMatches
        {
            // Only a non-empty id list that covers less than the total lets the Yes/No choice
            // narrow anything.
            get { return !AllSelected && m_Ids != null && m_Ids.Count() > 0; }
        }

        #endregion

        #region Methods

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
            foreach (FilterItem item in Items)
            {
                // The item with Id 0 is offered whenever not every item is in the list; the others
                // need at least one id.
                if (item.Id == 0)
                {
                    item.HasMatches = !AllSelected;
                }
                else
                {
                    item.HasMatches = m_Ids != null && m_Ids.Count() > 0;
                }

                item.IsSelected = false;
            }

            NotifyPropertyChanged("HasMatches");
        }

        public override ICriteria ToCriteria()
        {
            // Returns null unless exactly one answer is chosen; choosing both would match every
            // activity.
            if (Items.Where(x => x.IsSelected).Count() != 1 || m_Ids == null)
                return null;

            Criteria result = new Criteria();

            foreach (var item in Items)
            {
                if (item.Name == CoreStrings.TxtNo && item.IsSelected)
                {
                    result.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, m_Ids, Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
                }
                else if (item.Name == CoreStrings.TxtYes && item.IsSelected)
                {

                    // An empty id list gives no criterion at all for Yes, rather than an In over
                    // nothing.
                    if (m_Ids.Length == 0)
                        return null;

                    result.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, m_Ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                }
            }

            return result;
        }

        #endregion
    }
}
