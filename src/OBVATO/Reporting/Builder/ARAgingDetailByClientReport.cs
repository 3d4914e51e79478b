/*
 * Regroups the AR detail aging rows by the matter's client. FetchData reuses the parent's
 * FetchData, keeps its interval labels, and builds one RpActorAgingItem per client id from that
 * client's transaction rows. It copies the client's id, name, number and phone from the group's
 * first row, then has AssignSums total the new rows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Functions;
using OBVATO.Core.Operations;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Security;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;


namespace OBVATO.Reporting.Builder
{
    public class ARAgingDetailByClientReport : ARAgingDetailReport, IReportBuilder
    {
        public ARAgingDetailByClientReport(Context context)
            : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1059;
        }

        public override int GetParentSystemId()
        {
            // The same parent id is returned by the client, ERC and ERD variants of this report.
            return 1058;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            // The parent applies the matter filter and paging, so this report returns exactly the
            // rows it would, regrouped.
            var detailAging = base.FetchData(progress, cancellationToken) as RpDetailAging;

            var report = new RpDetailAging();
            report.Intervals = detailAging.Intervals;

            report.AgingItems = new List<RpAmountAgingItem>();
            // Only RpTransAgingItem rows are kept. GroupBy keeps the order in which each client id
            // first appears in the number-sorted rows, so clients come out by client number.
            foreach (var item in detailAging.AgingItems.OfType<RpTransAgingItem>().OrderBy(time => time.MatterClientNumber).GroupBy(time => time.MatterClientId))
            {
                var reportItem = new RpActorAgingItem(item);

                // Every row in a group shares the client id, so the first row stands in for the
                // client's details.
                reportItem.ActorId = item.First().MatterClientId;
                reportItem.ActorName = item.First().MatterClientName;
                reportItem.ActorNumber = item.First().MatterClientNumber;
                reportItem.ActorPhone = item.First().MatterClientPhone;
                report.AgingItems.Add(reportItem);
            }
            report.AssignSums(report.AgingItems); // lets assign to outer matters (rows)

            return report;
        }
    }

}
