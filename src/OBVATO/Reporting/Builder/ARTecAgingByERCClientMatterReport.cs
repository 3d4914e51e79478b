/*
 * Regroups the matter-level aging rows computed by the base report into one
 * RpTecActorClientMatterAgingItem per distinct MatterERCId, reusing the base result's Intervals.
 * The items are built first, and ComputeSums runs only after the list holds every group.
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
    public class ARTecAgingByERCClientMatterReport : TecAgingReport, IReportBuilder
    {
        public ARTecAgingByERCClientMatterReport(Context context)
            : base(context)
        {
        }

        public override int GetReportSystemId() { return 1071; }
        public override int GetParentSystemId() { return 1035; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // delegate calculation to matter report, then convert to hierarchy data source
            var matterAgingReport = base.FetchData(progress, cancellationToken) as RpTecMatterAging;
            var res = new RpTecActorAging();

            res.Intervals = matterAgingReport.Intervals;
            res.AgingItems = new List<RpTecActorAgingItem>();
            // GroupBy keeps the order in which each key first appears, so sorting by name first
            // lists the actors alphabetically; no rows gives an empty list.
            foreach(var grp in matterAgingReport.AgingItems.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var itemActor = new RpTecActorClientMatterAgingItem(grp);

                var refItem = grp.First();
                itemActor.ActorId = refItem.MatterERCId;
                itemActor.ActorName = refItem.MatterERCName;

                res.AgingItems.Add(itemActor);
            }
            res.ComputeSums();
            
            return res;
        }
    }
}
