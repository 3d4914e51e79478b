/*
 * Groups the base activity-detail rows into one RpTecDetailActor per matter ERD, ordered by ERD
 * name. Each entry's id and name are copied from the first row of its group. The builder has its
 * own report id and the parent id 1041 shared by its sibling detail builders.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public class ARTecDetailByERDReport : ARTecActivityDetailReport, IReportBuilder
    {

        public ARTecDetailByERDReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1045;
        }

        public override int GetParentSystemId()
        {
            return 1041;
        }

        public override string DataName { get => "Data"; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // The base result must be an RpMatterActivies; if the cast fails, data is null and the
            // loop throws.
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;

            var result = new RpTecDetailActors();

            foreach (var activitiesGroup in data.Activities.OrderBy(x => x.MatterERDName).GroupBy(x=>x.MatterERDId))
            {
                var act = activitiesGroup.First();
                var erd = new RpTecDetailActor(activitiesGroup);
                erd.ActorId = act.MatterERDId;
                erd.ActorName = act.MatterERDName;
                result.Actors.Add(erd);
            }

            return result;
        }
    }
}
