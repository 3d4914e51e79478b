/*
 * Serves corporation search index entries page by page to a virtualized list through BTCorpo.
 * Every query combines SearchString, the filters as IndexedCorporationInfoFilters, and
 * PresetCriteria, which callers may swap between loads. The default order is ActorName and then
 * Id. FillAttributeMapping ties the bound "Data.*" paths to indexed corporation attributes under
 * the CorporationInfo entity. GetRealCount counts without search or filters, while LoadRange's
 * overallCount includes them, so the two may differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Corporate.DataObjects;
namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Paged list of the corporations' search index entries (actor, address, legal form, legal systems, financial year end). It expects its filters to be of type IndexedCorporationInfoFilters.
    /// </summary>
    public class VirtualizedIndexedCorporationInfoCollection : VirtualizedObjectCollection<IndexedObject<CorporationInfo>>
    {
        #region Constructors
        public VirtualizedIndexedCorporationInfoCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        /// <summary>
        /// The criteria every page is narrowed by; the list view replaces them when its active/ended toggle changes.
        /// </summary>
        public ICriteria PresetCriteria
        {
            get { return m_PresetCriteria; }
            // Assigning new criteria reloads nothing here; only later GetIds, GetRealCount and
            // LoadRange calls use them.
            set { m_PresetCriteria = value; }
        }

        #region Overrides
        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Returns the ids of all matching corporations in the current order, not a single
            // page; idAttribute defaults to the standard Id.
            return BTCorpo.SearchCorporationInfoIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, CorporationInfoFilters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Counts only the preset or given criteria, without search text or filters.
            return BTCorpo.CountCorporationInfos(Context, null, null, criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.ActorName, SortOrder.Ascending);
            // Id breaks ties between equal values, so offset paging stays stable.
            sortDescriptor.Add(IndexedDataEntity.CorporationInfo, StandardAttributes.Id, SortOrder.Ascending);
        }

        protected override IList<IndexedObject<CorporationInfo>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The total is counted with the same search, filters and preset criteria as the page
            // rows, and the long result is cast to int.
            overallCount = (int)BTCorpo.CountCorporationInfos(Context, SearchString, CorporationInfoFilters, m_PresetCriteria);

            // The BTCorpo result is returned without a null check; count and startIndex are cast
            // to uint.
            return BTCorpo.SearchCorporationInfos(Context, GetSortDescriptor(sortDescriptions, true), SearchString, CorporationInfoFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // Each key is qualified by the CorporationInfo entity. Paths and attribute names must
            // match exactly, spelling included, as in "Data.IntialLegalSystemValue" with
            // IntialLegalSystemValue.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.ActorId", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.ActorId));
            m_AttributesMapping.Add("Data.ActorName", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.ActorName));
            m_AttributesMapping.Add("Data.Address", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.Address));
            m_AttributesMapping.Add("Data.ActorCity", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.ActorCity));
            m_AttributesMapping.Add("Data.ActorStart", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.ActorStart));
            m_AttributesMapping.Add("Data.ActorEnd", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.ActorEnd));
            m_AttributesMapping.Add("Data.FinancialYearEnd", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.FinancialYearEnd));
            m_AttributesMapping.Add("Data.LegalFormValue", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.LegalFormValue));
            m_AttributesMapping.Add("Data.IntialLegalSystemValue", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.IntialLegalSystemValue));
            m_AttributesMapping.Add("Data.CurrentLegalSystemValue", new Tuple<Enum, Enum>(IndexedDataEntity.CorporationInfo, IndexedCorporationInfoAttributes.CurrentLegalSystemValue));
        }
        #endregion

        /// <summary>
        /// The as-cast gives null for any other filter type, and that null then reaches BTCorpo as
        /// the filters.
        /// </summary>
        private IndexedCorporationInfoFilters CorporationInfoFilters => Filters as IndexedCorporationInfoFilters;
    }
}
