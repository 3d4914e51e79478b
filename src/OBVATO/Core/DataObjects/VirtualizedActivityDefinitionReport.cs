/*
 * Serves the activity definition report one page at a time to a virtualized list, fetching rows,
 * ids and counts from BTActivityDefinition. Each query combines the current SearchString, the
 * Filters and the preset criteria given to the constructor. GetSortDescriptor turns the list's
 * sort descriptions into a SortDescriptor, and SetDefaultSortDescriptor supplies the order when
 * none is chosen. FillAttributeMapping ties the bound "Data.*" paths to report attributes; its
 * entity part is null here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Paged activity definition report (BTActivityDefinition: its criteria, ids, count and rows).
    /// </summary>
    public class VirtualizedActivityDefinitionReport : VirtualizedObjectCollection<ActivityDefinitionReportItem>
    {
        public VirtualizedActivityDefinitionReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }

        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Returns the ids of all matching rows in the current sort order, not just one page.
            // idAttribute picks the attribute that is read, and falls back to the standard Id.
            return BTActivityDefinition.GetActDefReportIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, Filters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Counts with no search text or filters, using only the given criteria or else the
            // preset ones, so the result can exceed the overallCount that LoadRange reports.
            return BTActivityDefinition.GetActDefReportCount(Context, null, null, criteria ?? m_PresetCriteria);
        }

        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            // With no sort chosen, rows come ordered by Code ascending, with a null entity as in
            // the attribute mapping.
            sortDescriptor.Add(null, ActivityDefinitionReportAttributes.Code, SortOrder.Ascending);
        }

        protected override IList<ActivityDefinitionReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The total is counted with the same search text, filters and preset criteria as the
            // page rows; the long result is cast to int.
            overallCount = (int)BTActivityDefinition.GetActDefReportCount(Context, SearchString, Filters, m_PresetCriteria);

            // count and startIndex select the page; for example, startIndex 40 with count 20 asks
            // for 20 rows beginning at position 40 of the sorted result.
            ActivityDefinitionReport report = BTActivityDefinition.GetActivityDefinitionList(Context, GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, count, startIndex);
            // A null report becomes an empty list, so callers never get null.
            return report != null ? new List<ActivityDefinitionReportItem>(report) : new List<ActivityDefinitionReportItem>();
        }

        protected override void FillAttributeMapping()
        {
            // Each key is the path a list column binds to, paired with a null entity and the
            // report attribute it stands for.
            m_AttributesMapping.Add("Data.Code", new Tuple<Enum, Enum>(null, ActivityDefinitionReportAttributes.Code));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(null, ActivityDefinitionReportAttributes.Description));
            m_AttributesMapping.Add("Data.IsSystem", new Tuple<Enum, Enum>(null, ActivityDefinitionReportAttributes.IsSystem));
            m_AttributesMapping.Add("Data.IsActive", new Tuple<Enum, Enum>(null, ActivityDefinitionReportAttributes.IsActive));
            m_AttributesMapping.Add("Data.IsFacturable", new Tuple<Enum, Enum>(null, ActivityDefinitionReportAttributes.IsFacturable));
            m_AttributesMapping.Add("Data.Location", new Tuple<Enum, Enum>(null, ActivityDefinitionReportAttributes.Location));
        }
    }
}
