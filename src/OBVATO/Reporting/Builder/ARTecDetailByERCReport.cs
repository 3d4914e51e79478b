/*
 * Turns the base activity-detail rows into one RpTecDetailActor per matter ERC, ordered by ERC
 * name. Each entry's id and name come from the first row of its group. Unlike the client variant,
 * no number or phone is set.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public class ARTecDetailByERCReport : ARTecActivityDetailReport, IReportBuilder
    {

        public ARTecDetailByERCReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1044;
        }

        public override int GetParentSystemId()
        {
            return 1041;
        }

        public override string DataName { get => "Data"; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;

            var result = new RpTecDetailActors();

            // Sorting by name before grouping by id puts the entries in name order, since GroupBy
            // emits each key where it first appears. Two ids that share a name stay separate
            // entries.
            foreach (var activitiesGroup in data.Activities.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var act = activitiesGroup.First();
                var erc = new RpTecDetailActor(activitiesGroup);
                erc.ActorId = act.MatterERCId;
                erc.ActorName = act.MatterERCName;
                result.Actors.Add(erc);
            }

            return result;
        }
    }
}
