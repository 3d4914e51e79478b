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
    public class ARAgingDetailByERCReport : ARAgingDetailReport, IReportBuilder
    {
        public ARAgingDetailByERCReport(Context context)
            : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1060;
        }

        public override int GetParentSystemId()
        {
            return 1058;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            // The parent runs the filtered, paged detail query; this method only reshapes its
            // result.
            var detailAging = base.FetchData(progress, cancellationToken) as RpDetailAging;

            var report = new RpDetailAging();
            report.Intervals = detailAging.Intervals;

            report.AgingItems = new List<RpAmountAgingItem>();
            // Rows are sorted by ERC name before grouping by ERC id. Groups appear in the order
            // their id first occurs in that sorted list, so the output is alphabetical by ERC
            // name.
            foreach (var item in detailAging.AgingItems.OfType<RpTransAgingItem>().OrderBy(time => time.MatterERCName).GroupBy(time => time.MatterERCId))
            {
                var reportItem = new RpActorAgingItem(item);

                // All rows in a group share the ERC id; the first one supplies the name shown for
                // the group.
                reportItem.ActorId = item.First().MatterERCId;
                reportItem.ActorName = item.First().MatterERCName;
                report.AgingItems.Add(reportItem);
            }
            // Regroups the AR detail aging rows by the matter's ERC. FetchData reuses the parent's
            // rows and interval labels and builds one RpActorAgingItem per ERC id. It copies the
            // ERC id and name from the group's first row, then has AssignSums total the new rows.
            report.AssignSums(report.AgingItems); // lets assign to outer matters (rows)

            return report;
        }
    }

}
