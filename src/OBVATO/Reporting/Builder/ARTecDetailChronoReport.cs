/*
 * Returns the base activity-detail rows unchanged apart from a chronological sort. This builder's
 * own id, 1041, is also its parent id and the parent id of its sibling detail builders.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public class ARTecDetailChronoReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecDetailChronoReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1041;
        }

        public override int GetParentSystemId()
        {
            return 1041;
        }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var activites = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            // Id breaks ties between rows with the same FromDate. For example, rows with ids 7 and
            // 3 on the same date come out 3, then 7.
            activites.Activities = activites.Activities.OrderBy(x => x.FromDate).ThenBy(x=>x.Id).ToList();
            return activites;
        }
    }
}
