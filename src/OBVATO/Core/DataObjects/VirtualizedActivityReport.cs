/*
 * Serves the activity report as a virtualized collection of ActivityReportItem rows, and sends
 * every id, count and page query to BTActivity along with the current search text, filters and
 * preset criteria. Each BTActivity call here also receives false as its last argument. LoadRange
 * reads the filtered total and then one page in the chosen sort, falling back to the newest start
 * time first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Attributes;
using OBVATO.Core.DataAccess.DbInterface;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class VirtualizedActivityReport : VirtualizedObjectCollection<ActivityReportItem>
    {
        #region ctr
        public VirtualizedActivityReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        { }
        #endregion ctr

        #region override methods
        /// <summary>
        /// Ignores idAttribute and always returns StandardAttributes.Id values, ordered by the
        /// collection's current SortDescriptions so the ids follow the same order as the loaded
        /// pages.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTActivity.GetActivityReportIds(this.Context,
                GetSortDescriptor(SortDescriptions, true),
                SearchString,
                Filters,
                m_PresetCriteria,
                (Enum)StandardAttributes.Id,
                false);
        }

        /// <summary>
        /// Counts with no search text or filters; a supplied criteria replaces the preset criteria
        /// rather than adding to it.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTActivity.GetActivityReportCount(this.Context,
                null,
                null,
                criteria ?? m_PresetCriteria,
                false);
        }
        #endregion Get Virtualized Objects 

        /// <summary>
        /// Newest start time first. The id is a second key so that activities with the same start
        /// time keep one order from page to page; for example, two activities at 09:00 with ids 42
        /// and 41 come out as 42 then 41.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime, SortOrder.Descending);
            sortDescriptor.Add(IndexedDataEntity.Activity, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// Takes the filtered total first, then loads count rows from startIndex with the same
        /// search text, filters and preset criteria, so the total and the pages agree.
        /// </summary>
        protected override IList<ActivityReportItem> LoadRange(int startIndex, int count, SortDescriptionCollection sortDescriptions, out int overallCount)
        {
            overallCount = (int)BTActivity.GetActivityReportCount(this.Context,
                SearchString,
                Filters,
                m_PresetCriteria,
                false);

            return BTActivity.GetActivityReportList(this.Context, 
                GetSortDescriptor(sortDescriptions, true),
                SearchString, 
                Filters, 
                m_PresetCriteria,
                null,
                count,
                startIndex,
                false);
        }

        /// <summary>
        /// Entries with an entity point at columns of that entity (activity, matter, activity
        /// definition or InfoBureau). Entries with a null entity are report columns, such as the
        /// planning name or the matter client name.
        /// </summary>
        protected override void FillAttributeMapping()
        {
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.PlanningId", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, ActivityReportAttributes.PlanningId));
            m_AttributesMapping.Add("Data.PlanningName", new Tuple<Enum, Enum>(null, ActivityReportAttributes.PlanningName));
            m_AttributesMapping.Add("Data.DefinitionCode", new Tuple<Enum, Enum>(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code));
            m_AttributesMapping.Add("Data.Description", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.Description));
            m_AttributesMapping.Add("Data.EndTime", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.EndTime));
            m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(IndexedDataEntity.Matter, IndexedMatterAttributes.Number));
            m_AttributesMapping.Add("Data.MatterDescription", new Tuple<Enum, Enum>(null, ActivityReportAttributes.MatterDescription));
            m_AttributesMapping.Add("Data.MatterClient", new Tuple<Enum, Enum>(null, ActivityReportAttributes.MatterClientName));
            m_AttributesMapping.Add("Data.MatterResponsible", new Tuple<Enum, Enum>(null, ActivityReportAttributes.MatterResponsibleName));         
            m_AttributesMapping.Add("Data.MatterClientResponsible", new Tuple<Enum, Enum>(null, ActivityReportAttributes.MatterClientResponsibleName));
            m_AttributesMapping.Add("Data.StartTime", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime));
            m_AttributesMapping.Add("Data.IsCompleted", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.IsCompleted));
            m_AttributesMapping.Add("Data.IsImmutable", new Tuple<Enum, Enum>(IndexedDataEntity.Activity, IndexedActivityAttributes.IsImmutable));
            m_AttributesMapping.Add("Data.InfoBureauIdentifiant", new Tuple<Enum, Enum>(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant));
            m_AttributesMapping.Add("Data.Note", new Tuple<Enum, Enum>(null, ActivityReportAttributes.Note));
        }
    }
}
