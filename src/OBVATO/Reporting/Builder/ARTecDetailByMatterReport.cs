/*
 * Regroups the base activity-detail rows into one RpTecDetailMatter per matter, in matter-number
 * order. Each RpTecDetailMatter receives its whole group. Unlike the actor variants, nothing else
 * is set on it here.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public class ARTecDetailByMatterReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecDetailByMatterReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1042;
        }

        public override int GetParentSystemId()
        {
            return 1041;
        }
        public override string DataName { get => "Data"; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;

            var result = new RpTecDetailMatters();

            // GroupBy emits keys in first-appearance order, so matters come out sorted by matter
            // number even though the grouping key is the matter id.
            foreach (var activitiesGroup in data.Activities.OrderBy(x=>x.MatterMatterNumber).GroupBy(x=>x.MatterMatterId))
            {
                result.Matters.Add(new RpTecDetailMatter(activitiesGroup));
            }

            return result;
        }
    }
}
