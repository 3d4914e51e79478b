/*
 * Pages indexed share transactions on demand through BTShareTransaction. GetIds and LoadRange
 * apply the sort, the search string, the transaction filters and the preset criteria, while
 * GetRealCount counts with criteria only. Rows sort by date and then by id by default. The mapping
 * binds display paths to transaction attributes, some of them with no entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedIndexedShareTransactionCollection : VirtualizedObjectCollection<IndexedObject<ShareTransaction>>
    {
        public VirtualizedIndexedShareTransactionCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }

		public override List<int> GetIds(Enum idAttribute = null)
		{
			// This reads the current SortDescriptions property rather than a parameter, and
			// returns only Id values.
			return BTShareTransaction.SearchShareTransactionIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, ShareTransactionFilters, m_PresetCriteria, StandardAttributes.Id);
		}

		public override long GetRealCount(ICriteria criteria = null)
        {
            // A non-null criteria argument replaces the preset criteria; search string and filters
            // are not applied.
            return BTShareTransaction.CountShareTransactions(Context, null, null, criteria ?? m_PresetCriteria);
        }

        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // Transactions on the same date are ordered by id.
            sortDescriptor.Add(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.Date, SortOrder.Ascending, SortNullOptions.Default);
            sortDescriptor.Add(IndexedDataEntity.ShareTransaction, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
        }

        protected override IList<IndexedObject<ShareTransaction>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // Counting and fetching share search, filters and criteria, so overallCount matches
            // the paged set; the long count is cast to int, and count and startIndex must be
            // non-negative for the uint casts.
            overallCount = (int)BTShareTransaction.CountShareTransactions(Context, SearchString, ShareTransactionFilters, m_PresetCriteria);
            return BTShareTransaction.SearchShareTransactions(Context, GetSortDescriptor(sortDescriptions, true), SearchString, ShareTransactionFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
			// General
			m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.ShareTransaction, StandardAttributes.Id));
			m_AttributesMapping.Add("Data.Date", new Tuple<Enum, Enum>(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.Date));
			// The three name columns use a null entity, while the other columns are tied to the
			// ShareTransaction entity.
			m_AttributesMapping.Add("Data.TransferorName", new Tuple<Enum, Enum>(null, IndexedShareTransactionAttributes.TransferorName));
            m_AttributesMapping.Add("Data.AssigneeName", new Tuple<Enum, Enum>(null, IndexedShareTransactionAttributes.AssigneeName));
            m_AttributesMapping.Add("Data.ShareCategoryName", new Tuple<Enum, Enum>(null, IndexedShareTransactionAttributes.ShareCategoryName));
            m_AttributesMapping.Add("Data.CreditedQuantity", new Tuple<Enum, Enum>(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.CreditedQuantity));
            m_AttributesMapping.Add("Data.ConsiderationPerShare", new Tuple<Enum, Enum>(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.ConsiderationPerShare));
            m_AttributesMapping.Add("Data.TotalAmount", new Tuple<Enum, Enum>(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.TotalAmount));
            m_AttributesMapping.Add("Data.TotalAmountPaid", new Tuple<Enum, Enum>(IndexedDataEntity.ShareTransaction, IndexedShareTransactionAttributes.TotalAmountPaid));
        }

        /// <summary>
        /// This is null when Filters is not an IndexedShareTransactionFilters instance.
        /// </summary>
        private IndexedShareTransactionFilters ShareTransactionFilters => Filters as IndexedShareTransactionFilters;
    }
}
