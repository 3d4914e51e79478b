/*
 * Turns the base report's matter aging into an actor list keyed by MatterERDId, with one
 * RpTecActorClientMatterAgingItem per actor, then totals it with ComputeSums. It differs from
 * ARTecAgingByERCClientMatterReport only in reading the ERD id and name fields instead of the ERC
 * ones.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.Stimulsoft;
using OBVATO.Utilities;
using OBVATO.Utilities.Types;
using Stimulsoft.Report;
using OBVATO.SYRANOR;

namespace OBVATO.Reporting.Builder
{
    public class ARTecAgingByERDClientMatterReport : TecAgingReport, IReportBuilder
    {
        public ARTecAgingByERDClientMatterReport(Context context)
            : base(context)
        {
        }

        public override int GetReportSystemId() { return 1072; }
        public override int GetParentSystemId() { return 1035; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // delegate calculation to matter report, then convert to hierarchy data source
            var matterAgingReport = base.FetchData(progress, cancellationToken) as RpTecMatterAging;
            var res = new RpTecActorAging();

            res.Intervals = matterAgingReport.Intervals;
            res.AgingItems = new List<RpTecActorAgingItem>();
            // For example, rows with ERD names B, A, B under ids 2, 5, 2 sort to A, B, B and group
            // into id 5 then id 2, so the actor order follows the names rather than the ids.
            foreach (var grp in matterAgingReport.AgingItems.OrderBy(x => x.MatterERDName).GroupBy(x => x.MatterERDId))
            {
                var itemActor = new RpTecActorClientMatterAgingItem(grp);

                var refItem = grp.First();
                itemActor.ActorId = refItem.MatterERDId;
                itemActor.ActorName = refItem.MatterERDName;

                res.AgingItems.Add(itemActor);
            }
            // Called after the loop so the totals take in every actor item; with no rows it runs
            // over an empty list.
            res.ComputeSums();

            return res;
        }
    }
}
