/*
 * Builds client statistics grouped by responsible collaborator for a date range. FetchData starts
 * from the shared client-stats criteria built from Dates and adds at most one id filter. It then
 * loads a ClientStatsPerERC object given the same Dates and copies each loaded row into an
 * RpClientStatsAggregateItem. The resulting list is the report data, and GetCount does not size it
 * ahead of time. ObjectIds is the only state this class adds, and it has to be set before
 * FetchData runs to narrow the query.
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
    /// <summary>
    /// Report grouped by responsible collaborator (ERC); unlike the partner report, each row also
    /// carries the client count.
    /// </summary>
    public class ClientStatsPerERCReport : BaseReport, IReportBuilder
    {
        #region Fields

        #region Report params
        private IEnumerable<Int32> m_ObjectIds;
        #endregion

        #endregion

        #region Constructeur
        public ClientStatsPerERCReport(Context context):base(context) {}
        #endregion

        #region Methods

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ClientStatsPerERC;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Général
            ClientStatsPerERC clientStatsPerERC = new ClientStatsPerERC(Context) { Dates = Dates };

            Criteria criteria = BTClientStats.GetClientStatsStandardCriteria(Context, Dates);

            // ObjectIds here are collaborator ids matched on ResponsibleCollaboratorId and take
            // precedence over MatterIds. Null or empty adds no filter.
            if (ObjectIds != null && ObjectIds.Any())
            {
                // ToArray copies the ids at this point, so later changes to the ObjectIds sequence
                // do not alter this criterion.
                criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, ObjectIds.ToArray(), Criterion.Operators.In));
            }
            else if (MatterIds != null && MatterIds.Any())
            {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.ID, MatterIds.ToArray(), Criterion.Operators.In));
            }

            clientStatsPerERC.Load(criteria);

            var clientStatsAggregateItems = new List<RpClientStatsAggregateItem>();
            foreach (var item in clientStatsPerERC)
            {
                // Each loaded row maps to exactly one output row, and GroupName takes the
                // collaborator's name.
                clientStatsAggregateItems.Add(new RpClientStatsAggregateItem()
                {
                    GroupName = item.ERCName,
                    NbrClient = item.NbrClient,
                    NbrDossier = item.NbrMatter,
                    Honoraires = item.Fee
                });
            }

            return clientStatsAggregateItems;
        }

        public override long GetCount()
        {
            // Returns 0 without querying, because the rows exist only once FetchData has run.
            return 0;
        }
        #endregion

        #region Properties
        public override string DataName
        {
            get { return "ClientStatsPerERC"; }
        }

        /// <summary>
        /// The setter only stores the reference it is given. Null and an empty sequence both leave
        /// FetchData without a collaborator filter.
        /// </summary>
        public IEnumerable<Int32> ObjectIds { get => m_ObjectIds; set { if (m_ObjectIds != value) { m_ObjectIds = value; } } }

        #endregion

    }
}
