/*
 * Serves the Excel template index entries page by page to a virtualized list. Every query goes
 * through BTExcelTemplate and combines the current sort, the SearchString, the
 * IndexedExcelTemplateFilters and the preset criteria. LoadRange fetches one page and also reports
 * how many rows match in total. GetRealCount counts the rows without the search text or the
 * filters. FillAttributeMapping ties the list's binding paths to index columns, and the default
 * sort is by name, ascending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Paged list of the Excel templates' search index entries. It expects its filters to be of type IndexedExcelTemplateFilters.
    /// </summary>
    public class VirtualizedIndexedExcelTemplateCollection : VirtualizedObjectCollection<IndexedObject<ExcelTemplate>>
    {
        #region Constructors
        public VirtualizedIndexedExcelTemplateCollection(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns every matching id in the current sort order. When no idAttribute is given,
        /// StandardAttributes.Id is used.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTExcelTemplate.GetExcelTemplateIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, ExcelTemplateFilters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        /// <summary>
        /// Passes null for both the search text and the filters, so the count covers every row that
        /// the given criteria allow. When no criteria are given, the preset criteria are used
        /// instead.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTExcelTemplate.CountExcelTemplates(Context, null, null, criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // When no other sort is set, the list is sorted by the Name column of the index, in
            // ascending order.
            sortDescriptor.Add(DocGeneratorIndexedEntity.ExcelTemplate, IndexedExcelTemplateAttributes.Name, SortOrder.Ascending);
        }

        /// <summary>
        /// overallCount is taken with the same search and filters as the page, so it is the size of
        /// the filtered list. For example, startIndex 40 and count 20 fetch rows 40 to 59 of the
        /// sorted, filtered result, while overallCount gives the full total.
        /// </summary>
        protected override IList<IndexedObject<ExcelTemplate>> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTExcelTemplate.CountExcelTemplates(Context, SearchString, ExcelTemplateFilters, m_PresetCriteria);

            return BTExcelTemplate.GetExcelTemplates(Context, GetSortDescriptor(sortDescriptions, true), SearchString, ExcelTemplateFilters, m_PresetCriteria, null, (uint)count, (uint)startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // Each key is a binding path used by the list, such as "Data.Name". It maps to the
            // entity and column used for sorting and querying.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(DocGeneratorIndexedEntity.ExcelTemplate, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.Name", new Tuple<Enum, Enum>(DocGeneratorIndexedEntity.ExcelTemplate, IndexedExcelTemplateAttributes.Name));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(DocGeneratorIndexedEntity.ExcelTemplate, IndexedExcelTemplateAttributes.Description));
        }
        #endregion

        /// <summary>
        /// The as cast gives null when Filters is of any other type, and that null is then passed
        /// on as the filters.
        /// </summary>
        private IndexedExcelTemplateFilters ExcelTemplateFilters => Filters as IndexedExcelTemplateFilters;
    }
}
