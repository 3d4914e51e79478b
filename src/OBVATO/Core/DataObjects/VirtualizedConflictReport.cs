/*
 * Supplies conflict report rows to a virtualized collection page by page, using BTConflictSearch
 * for both counting and loading. LoadRange first counts the rows matching SearchNames, the search
 * string, the filters and the preset criteria, then loads only count rows starting at startIndex.
 * FillAttributeMapping ties bound "Data." property paths to report attributes for sorting and
 * filtering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.Conflict.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedConflictReport : VirtualizedObjectCollection<ConflictReportItem>
    {
        public string[] SearchNames { get; set; }
        public VirtualizedConflictReport(Context context, ICriteria presetCriteria = null) : base(context, presetCriteria) { }
        
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return null;
        }

        /// <summary>
        /// Counts by names and the given criteria, or the preset criteria when none are given;
        /// unlike LoadRange, it passes no search string and no filters.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTConflictSearch.CountConflictReport(Context, SearchNames, null, null, criteria ?? m_PresetCriteria);
        }

        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // When no other order applies, rows are sorted by Result ascending; the null entity
            // matches the mappings below.
            sortDescriptor.Add(null, ConflictReportAttributes.Result, SortOrder.Ascending);
        }

        protected override IList<ConflictReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The count and the page query get the same names, search, filters and preset
            // criteria, so the total matches the paged data; for example, startIndex 50 with count
            // 25 loads rows 51 to 75.
            overallCount = (int)BTConflictSearch.CountConflictReport(Context, SearchNames, SearchString, Filters, m_PresetCriteria);
            var result = BTConflictSearch.LoadConflictReport(
            Context,
            SearchNames,
            SearchString, 
            GetSortDescriptor(sortDescriptions, true), 
            Filters,
            m_PresetCriteria,
            limit: count,
            offset: startIndex);
            // A null result becomes an empty list, so callers always receive a list.
            return (IList<ConflictReportItem>)result ?? new List<ConflictReportItem>();
        }

        protected override void FillAttributeMapping()
        {
            // Keys are binding paths under Data; the null first element leaves the entity
            // unspecified, as the report attributes need none.
            m_AttributesMapping.Add("Data.Associate", new Tuple<Enum, Enum>(null, ConflictReportAttributes.Associate));
            m_AttributesMapping.Add("Data.ClosedOn", new Tuple<Enum, Enum>(null, ConflictReportAttributes.ClosedOn));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(null, ConflictReportAttributes.Description));
            m_AttributesMapping.Add("Data.Entity", new Tuple<Enum, Enum>(null, ConflictReportAttributes.Entity));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(null, ConflictReportAttributes.Number));
            m_AttributesMapping.Add("Data.OpenedOn", new Tuple<Enum, Enum>(null, ConflictReportAttributes.OpenedOn));
            m_AttributesMapping.Add("Data.Relation", new Tuple<Enum, Enum>(null, ConflictReportAttributes.Relation));
            m_AttributesMapping.Add("Data.Result", new Tuple<Enum, Enum>(null, ConflictReportAttributes.Result));
            m_AttributesMapping.Add("Data.Source", new Tuple<Enum, Enum>(null, ConflictReportAttributes.Source));
        }
    }
}
