/*
 * Builds a statistics report grouped by ERD: loads rows for the report dates and maps each to an
 * RpClientStatsAggregateItem with the ERD name as group name, matter count and fees. ObjectIds
 * filter matters by their responsible id and take priority over MatterIds; with neither, only the
 * standard criteria from Dates apply. No custom parameters are added, and GetCount always returns
 * zero.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.StandardValues;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ClientStatsPerERDReport : BaseReport, IReportBuilder
    {
        #region Fields

        #region Report params
        /// <summary>
        /// Ids compared against the matter's ResponsibleId, not against client ids.
        /// </summary>
        private IEnumerable<Int32> m_ObjectIds;
        #endregion

        #endregion

        #region Constructeur
        public ClientStatsPerERDReport(Context context):base(context) {}
        #endregion

        #region Methods

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ClientStatsPerERD;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range to the base parameters; Dates feeds both the stats object and
            // the standard criteria.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Général
            ClientStatsPerERD clientStatsPerERD = new ClientStatsPerERD(Context) { Dates = Dates };

            Criteria criteria = BTClientStats.GetClientStatsStandardCriteria(Context, Dates);
            
            // Responsible ids win; matter ids are only used when no responsible ids are set.
            if (ObjectIds != null && ObjectIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, ObjectIds.ToArray(), Criterion.Operators.In));
            }
            else if (MatterIds != null && MatterIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.ID, MatterIds.ToArray(), Criterion.Operators.In));
            }
            
            clientStatsPerERD.Load(criteria);

            var clientStatsAggregateItems = new List<RpClientStatsAggregateItem>();
            // One aggregate item per loaded row, copying only name, matter count and fees.
            foreach (var item in clientStatsPerERD)
            {
                clientStatsAggregateItems.Add(new RpClientStatsAggregateItem()
                {
                    GroupName = item.ERDName,
                    NbrDossier = item.NbrMatter,
                    Honoraires = item.Fee
                });
            }

            return clientStatsAggregateItems;
        }

        public override long GetCount()
        {
            return 0;
        }

        #endregion

        #region Properties
        public override string DataName
        {
            get { return "ClientStatsPerERD"; }
        }

        public IEnumerable<Int32> ObjectIds { get => m_ObjectIds; set { if (m_ObjectIds != value) { m_ObjectIds = value; } } }

        #endregion
    }
}
