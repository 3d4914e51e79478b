/*
 * Serves the employee report page by page to a virtualized list, with ids, counts and rows all
 * coming from BTEmployee. Every query combines SearchString, Filters and the preset criteria from
 * the constructor, and is ordered by actor name unless the list sorts otherwise. The attribute
 * mapping links the two bound "Data.*" paths to report attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Paged employee report (BTEmployee: its criteria, ids, count and rows).
    /// </summary>
    public class VirtualizedEmployeeReport : VirtualizedObjectCollection<EmployeeReportItem>
    {
        public VirtualizedEmployeeReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
        }

        public override List<int> GetIds(Enum idAttribute = null)
        {
            // Returns the ids of every matching employee in the current order, not a single page;
            // idAttribute defaults to the standard Id.
            return BTEmployee.GetEmployeeReportIds(Context, GetSortDescriptor(SortDescriptions, true), SearchString, Filters, m_PresetCriteria, idAttribute ?? StandardAttributes.Id);
        }

        public override long GetRealCount(ICriteria criteria = null)
        {
            // Only the given criteria, or else the preset ones, are counted, without search text
            // or filters.
            return BTEmployee.GetEmployeeReportCount(Context, null, null, criteria ?? m_PresetCriteria);
        }

        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(null, EmployeeReportAttributes.ActorName, SortOrder.Ascending);
        }

        protected override IList<EmployeeReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // The overall count uses the same search, filters and preset criteria as the page, and
            // the long result is cast to int.
            overallCount = (int)BTEmployee.GetEmployeeReportCount(Context, SearchString, Filters, m_PresetCriteria);

            EmployeeReport report = BTEmployee.GetEmployeeReportList(Context, GetSortDescriptor(sortDescriptions, true), SearchString, Filters, m_PresetCriteria, null, count, startIndex);
            // A null report becomes an empty list, never null.
            return report != null ? new List<EmployeeReportItem>(report) : new List<EmployeeReportItem>();
        }

        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.ActorName", new Tuple<Enum, Enum>(null, EmployeeReportAttributes.ActorName));
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(null, EmployeeReportAttributes.InfoBureauIdentifiant));
        }
    }
}
