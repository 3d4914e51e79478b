/*
 * Computes fee statistics grouped by client for a date range. FetchData selects matters whose
 * start and end dates fall in the report's Dates and leaves out three pricing mode values. It
 * loads a ClientStatsPerFeeType aggregate with those criteria. Each aggregate item is then copied
 * into an RpClientStatsAggregateItem row for the report.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ClientStatsPerFeeTypeReport : BaseReport, IReportBuilder
    {
        public ClientStatsPerFeeTypeReport(OBVATO.Core.DataObjects.Context context)
            : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 265;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range choice to the base parameters, since FetchData filters matters
            // by Dates.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }

        public override Object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Dates is given to the statistics object as well as being used in the criteria built
            // below.
            var stat = new ClientStatsPerFeeType(Context) { Dates = Dates };

            var crit = new Criteria();
            // Matches matters by comparing their start and end dates against Dates, with both
            // flags passed as true.
            OBVATO.Core.BusinessTools.BTCriteria.AddMultiDateRangeCriteria(crit, IndexedDataEntity.Matter, IndexedMatterAttributes.Start, IndexedMatterAttributes.End, Dates, true, true);
            // NotIn removes matters whose pricing mode is 18, 23 or 14, so those matters count
            // toward neither the matter count nor the fees.
            crit.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, new int[] { 18, 23, 14 }, Criterion.Operators.NotIn));
            stat.Load(crit);

            var list = new List<RpClientStatsAggregateItem>();
            foreach (ClientStatsAggregateItem item in stat)
            {
                // Maps the fields one to one: GroupName is copied, NbrMatter goes to NbrDossier
                // and Fee goes to Honoraires.
                list.Add(new RpClientStatsAggregateItem { GroupName = item.GroupName, NbrDossier = item.NbrMatter, Honoraires = item.Fee });
            }

            object ret = list;

            return ret;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get { return "ClientStatsPerFeeType"; }
        }
    }
}
