/*
 * Builds a statistics report grouped by matter type: selects matters by their Start and End
 * against Dates, leaves out those whose state is New, Open or Billed, loads the grouped stats and
 * maps each row to an RpClientStatsAggregateItem with group name, matter count and fees. Unlike
 * the other client stats reports, it builds its own criteria instead of the standard client stats
 * criteria and applies no matter or object id filter.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.Types.StandardValues;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Threading;
using OBVATO.Reporting.Builder;

namespace OBVATO.Reporting.Builder
{
    public class ClientStatsPerMatterTypeReport : BaseReport, IReportBuilder
    {
        #region Constructeur

        public ClientStatsPerMatterTypeReport(Context context):base(context)
        {
            
        }
        #endregion

        #region Methods

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ClientStatsPerMatterType;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range to the base parameters; Dates drives both the stats object and
            // the date criteria.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }
        
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            ClientStatsPerMatterType clientStatsPerMatterType = new ClientStatsPerMatterType(Context) { Dates = Dates };

            var criteria = new Criteria();
            // Date criteria on the matter's Start and End attributes for the ranges in Dates.
            BTCriteria.AddMultiDateRangeCriteria(criteria, IndexedDataEntity.Matter, IndexedMatterAttributes.Start, IndexedMatterAttributes.End, Dates, true, true);
            // NotIn excludes the three listed states, so only matters in any other state are
            // counted.
            criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, new int[] { (int)MatterStatusList.New, (int)MatterStatusList.Open, (int)MatterStatusList.Billed }, Criterion.Operators.NotIn));

            clientStatsPerMatterType.Load(criteria);

            var clientStatsAggregateItems = new List<RpClientStatsAggregateItem>();
            // One aggregate item per loaded row, copying group name, matter count and fees.
            foreach(var item in clientStatsPerMatterType)
            {
                clientStatsAggregateItems.Add(new RpClientStatsAggregateItem()
                {
                    GroupName = item.GroupName,
                    NbrDossier = item.NbrMatter,
                    Honoraires = item.Fee
                });
            }
            
            return clientStatsAggregateItems;
        }

        public override long GetCount()
        {
            // Always zero, independent of the loaded rows.
            return 0;
        }

        #endregion

        public override string DataName
        {
            get { return "ClientStatsPerMatterType"; }
        }

        
    }
}
