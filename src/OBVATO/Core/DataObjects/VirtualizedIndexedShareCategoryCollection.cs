/*
 * Pages indexed share categories on demand through BTShareCategory. GetIds and LoadRange apply the
 * sort, the search string, the share category filters and the preset criteria. GetRealCount counts
 * with criteria only. Rows sort by name and then by id by default. The attribute mapping binds
 * display paths to ShareCategory attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedIndexedShareCategoryCollection : VirtualizedObjectCollection<IndexedObject<ShareCategory>>
    {
        public VirtualizedIndexedShareCategoryCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }

        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Unlike LoadRange, this uses the current SortDescriptions property and asks only for
            // the Id attribute.
            return BTShareCategory.SearchShareCategoryIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, ShareCategoryFilters, m_PresetCriteria, StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // A non-null criteria argument replaces the preset criteria; search string and filters
            // are ignored here.
            return BTShareCategory.CountShareCategories(Context, null, null, criteria ?? m_PresetCriteria);
        }

        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // Rows with equal names are ordered by id.
            sortDescriptor.Add(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.Name, SortOrder.Ascending, SortNullOptions.Default);
            sortDescriptor.Add(IndexedDataEntity.ShareCategory, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
        }

        protected override IList<IndexedObject<ShareCategory>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // Counting and fetching use the same search, filters and criteria, so overallCount
            // describes the set being paged; count and startIndex are cast to uint and must be
            // non-negative.
            overallCount = (int)BTShareCategory.CountShareCategories(Context, SearchString, ShareCategoryFilters, m_PresetCriteria);
            return BTShareCategory.SearchShareCategories(Context, GetSortDescriptor(sortDescriptions, true), SearchString, ShareCategoryFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
			// General
			m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, StandardAttributes.Id));
			m_AttributesMapping.Add("Data.Name", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.Name));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.Description));
            m_AttributesMapping.Add("Data.Voting", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.Voting));
            m_AttributesMapping.Add("Data.SharesIssued", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.SharesIssued));
			m_AttributesMapping.Add("Data.ValuePerShare", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.ValuePerShare));
			m_AttributesMapping.Add("Data.Start", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.Start));
			m_AttributesMapping.Add("Data.End", new Tuple<Enum, Enum>(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.End));
		}

		/// <summary>
		/// This is null when Filters is not an IndexedShareCategoryFilters instance.
		/// </summary>
		private IndexedShareCategoryFilters ShareCategoryFilters => Filters as IndexedShareCategoryFilters;
    }
}
