/*
 * Groups the base activity-detail rows by matter ERD, ordered by ERD name, and wraps each group in
 * an RpTecDetailActorMatters inside an RpTecDetailActorsMatters. Grouping, ordering and the id and
 * name copied from each group's first row match the ERD builder; only the container types differ.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public class ARTecDetailByERDMatterReport : ARTecActivityDetailReport, IReportBuilder
    {

        public ARTecDetailByERDMatterReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1049;
        }

        public override int GetParentSystemId()
        {
            return 1041;
        }

        public override string DataName { get => "Data"; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;

            var result = new RpTecDetailActorsMatters();

            foreach (var activitiesGroup in data.Activities.OrderBy(x => x.MatterERDName).GroupBy(x=>x.MatterERDId))
            {
                // A group always holds at least one row, so First() cannot fail here, and every
                // row in it shares the same ERD id.
                var act = activitiesGroup.First();
                var erd = new RpTecDetailActorMatters(activitiesGroup);
                erd.ActorId = act.MatterERDId;
                erd.ActorName = act.MatterERDName;

                result.Actors.Add(erd);
            }

            return result;
        }
    }
}
