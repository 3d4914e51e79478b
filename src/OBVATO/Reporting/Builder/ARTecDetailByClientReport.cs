/*
 * Turns the base activity-detail rows into one entry per matter client. FetchData sorts the rows
 * by client number and groups them by client id. Each entry gets the id, name, number and phone
 * from the first row of its group.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public class ARTecDetailByClientReport : ARTecActivityDetailReport, IReportBuilder
    {

        public ARTecDetailByClientReport(Context context) : base(context)
        {
        }

        public override int GetReportSystemId()
        {
            return 1043;
        }

        public override int GetParentSystemId()
        {
            return 1041;
        }

        public override string DataName { get => "Data"; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // Requires the base result to be an RpMatterActivies; if the cast fails, data is null
            // and reading Activities throws.
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;

            var result = new RpTecDetailActors();

            // GroupBy keeps the order in which keys first appear. Rows numbered 20, 10, 20
            // therefore yield the client numbered 10 first, then one entry holding both rows
            // numbered 20.
            foreach (var activitiesGroup in data.Activities.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                var act = activitiesGroup.First();
                var client = new RpTecDetailActor(activitiesGroup);
                client.ActorId = act.MatterClientId;
                client.ActorName = act.MatterClientName;
                client.ActorNumber = act.MatterClientNumber;
                client.ActorPhone = act.MatterClientPhone;
                result.Actors.Add(client);
            }

            return result;
        }
    }
}
