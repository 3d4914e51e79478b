/*
 * Pages MatterSearchReportItem rows through BTMatterSearch. Both the count and the load are scoped
 * by the SearchNames array as well as the search text, filters and preset criteria. Pages are 1000
 * rows, and a null load result becomes an empty list. No id list is produced. Every mapped key
 * uses a null entity with a MatterSearchReportAttributes value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedMatterSearchReport : VirtualizedObjectCollection<MatterSearchReportItem>
    {
        #region Constructors
        public VirtualizedMatterSearchReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        {
            // Overrides the inherited page size, so each load asks for up to 1000 rows.
            m_PageSize = 1000;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Passed unchanged to every count and load call. The collection itself never checks it for
        /// null or emptiness.
        /// </summary>
        public string[] SearchNames { get; set; }
        #endregion

        #region Overrides
        /// <summary>
        /// Produces no id list at all, so callers of GetIds get null rather than an empty list.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return null;
        }

        /// <summary>
        /// Scoped by SearchNames and criteria only. Search text and filters are null, and an
        /// explicit criteria argument replaces the preset criteria.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTMatterSearch.CountSearchReport(
                Context,
                SearchNames,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion

        #region Virtual
        /// <summary>
        /// The single default key has no entity, only the report's number attribute, ascending.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(null, MatterSearchReportAttributes.Number, SortOrder.Ascending);
        }

        protected override IList<MatterSearchReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            // This total includes SearchNames, search text, filters and preset criteria, and is
            // narrowed from long to int.
            overallCount = (int)BTMatterSearch.CountSearchReport(Context, SearchNames, SearchString, Filters, m_PresetCriteria);

            // LoadSearchReport takes the search text before the sort descriptor, unlike the other
            // loads here. Count and start index go in as int.
            var result = BTMatterSearch.LoadSearchReport(Context, SearchNames, SearchString, GetSortDescriptor(sortDescriptions, true), Filters, m_PresetCriteria, null, count, startIndex);
            // A null result is swapped for an empty list, so callers always receive a list even
            // when the total is zero or the load fails to return rows.
            return result != null ? result : new List<MatterSearchReportItem>();
        }

        /// <summary>
        /// None of these keys names an entity; each is identified by its report attribute alone.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Result", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.Result));
            m_AttributesMapping.Add("Data.ObjectClassId", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.ObjectClassId));
            m_AttributesMapping.Add("Data.ObjectId", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.ObjectId));
            // "Data.Where" maps to ObjectClassId, the same attribute as "Data.ObjectClassId", so
            // both keys resolve identically.
            m_AttributesMapping.Add("Data.Where", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.ObjectClassId));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.Description));
            m_AttributesMapping.Add("Data.OpenedOn", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.OpenedOn));
            m_AttributesMapping.Add("Data.ClosedOn", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.ClosedOn));
            m_AttributesMapping.Add("Data.Number", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.Number));
            m_AttributesMapping.Add("Data.Client", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.Client));
            m_AttributesMapping.Add("Data.ERD", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.ERD));
            m_AttributesMapping.Add("Data.ERC", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.ERC));
            m_AttributesMapping.Add("Data.Office", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.Office));
            m_AttributesMapping.Add("Data.CourtNumber", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.CourtNumber));
            m_AttributesMapping.Add("Data.MatterType", new Tuple<Enum, Enum>(null, MatterSearchReportAttributes.MatterType));
        }
        #endregion
    }
}
