/*
 * Serves the external document report as a virtualized collection of ExternalJaltetroDocReportItem
 * rows, all queried through BTExternalJaltetro. LoadRange fetches the filtered total and then one
 * page in the chosen sort, defaulting to the highest document id first. GetIds returns document
 * ids in that same sort. FillAttributeMapping ties each Data.* binding path either to a document
 * attribute or to a report column.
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
    /// <summary>
    /// Objet répartiteur pour la fiche Rapport de courrier GED
    /// </summary>
    public class VirtualizedExternalJaltetroDocReport : VirtualizedObjectCollection<ExternalJaltetroDocReportItem>
    {
        #region ctr
        /// <summary>
        /// Ids, counts and pages all go through BTExternalJaltetro with the same search, filters and
        /// preset criteria so they stay consistent.
        /// </summary>
        public VirtualizedExternalJaltetroDocReport(Context context, ICriteria presetCriteria = null)
            : base(context, presetCriteria)
        { }
        #endregion ctr

        #region override methods
        /// <summary>
        /// Ignores idAttribute and always returns StandardAttributes.Id values, ordered by the
        /// current SortDescriptions so the id list lines up with the loaded pages.
        /// </summary>
        public override List<int> GetIds(Enum idAttribute = null)
        {
            return BTExternalJaltetro.GetExternalJaltetroDocReportIds(Context,
                GetSortDescriptor(SortDescriptions, true),
                SearchString,
                Filters,
                m_PresetCriteria,
                StandardAttributes.Id);
        }

        /// <summary>
        /// Unfiltered count: search text and filters are passed as null, and a criteria argument
        /// replaces the preset criteria instead of being merged with it.
        /// </summary>
        public override long GetRealCount(ICriteria criteria = null)
        {
            return BTExternalJaltetro.GetExternalJaltetroDocReportCount(Context,
                null,
                null,
                criteria ?? m_PresetCriteria);
        }
        #endregion Get Virtualized Objects 

        /// <summary>
        /// A single key, document id descending, so without a user sort the largest id comes first.
        /// </summary>
        protected override void SetDefaultSortDescriptor(SortDescriptor sortDescriptor)
        {
            sortDescriptor.Add(IndexedJaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, SortOrder.Descending);
        }

        /// <summary>
        /// Reads the filtered total, then count rows starting at startIndex, using the same search
        /// text, filters and preset criteria for both calls.
        /// </summary>
        protected override IList<ExternalJaltetroDocReportItem> LoadRange(
            int startIndex, 
            int count, 
            SortDescriptionCollection sortDescriptions,
            out int overallCount)
        {
            overallCount = (int)BTExternalJaltetro.GetExternalJaltetroDocReportCount(this.Context,
                SearchString,
                Filters,
                m_PresetCriteria);

            return BTExternalJaltetro.GetExternalJaltetroDocReportList(this.Context,
                GetSortDescriptor(sortDescriptions, true),
                SearchString,
                Filters,
                m_PresetCriteria,
                null,
                count,
                startIndex);
        }

        protected override void FillAttributeMapping()
        {
            // The first four entries read columns of the document entity itself. The rest have a
            // null entity and are report columns: folder, matter number, office and user names.
            m_AttributesMapping.Add("Data.Id", new Tuple<Enum, Enum>(IndexedJaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id));
            m_AttributesMapping.Add("Data.EntrySource", new Tuple<Enum, Enum>(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.EntrySource));
            m_AttributesMapping.Add("Data.ExternalId", new Tuple<Enum, Enum>(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.ExternalId));
            m_AttributesMapping.Add("Data.Filename", new Tuple<Enum, Enum>(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.Filename));
            m_AttributesMapping.Add("Data.FolderName", new Tuple<Enum, Enum>(null, ExternalJaltetroDocReportAttributes.FolderName));
            m_AttributesMapping.Add("Data.MatterNumber", new Tuple<Enum, Enum>(null, ExternalJaltetroDocReportAttributes.MatterNumber));
            m_AttributesMapping.Add("Data.OfficeName", new Tuple<Enum, Enum>(null, ExternalJaltetroDocReportAttributes.OfficeName));
            m_AttributesMapping.Add("Data.UserActorName", new Tuple<Enum, Enum>(null, ExternalJaltetroDocReportAttributes.UserActorName));
        }
    }
}
