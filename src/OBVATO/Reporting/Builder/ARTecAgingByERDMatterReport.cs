/*
 * Groups the matter aging rows from the base report by MatterERDId into RpTecActorMatterAgingItem
 * entries, keeps the base Intervals, and totals the result. The base FetchData must run first
 * because every later step reads its rows.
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
    public class ARTecAgingByERDMatterReport : TecAgingReport, IReportBuilder
    {
        public ARTecAgingByERDMatterReport(Context context)
            : base(context)
        {
        }

        public override int GetReportSystemId() { return 1040; }
        public override int GetParentSystemId() { return 1035; }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            // delegate calculation to matter report, then convert to hierarchy data source
            var matterAgingReport = base.FetchData(progress, cancellationToken) as RpTecMatterAging;
            var res = new RpTecActorAging();

            res.Intervals = matterAgingReport.Intervals;
            res.AgingItems = new List<RpTecActorAgingItem>();
            // OrderBy is stable and GroupBy keeps each key's first appearance, so the groups
            // follow name order, and rows inside a group keep their base order when their names
            // match.
            foreach (var grp in matterAgingReport.AgingItems.OrderBy(x => x.MatterERDName).GroupBy(x => x.MatterERDId))
            {
                var itemActor = new RpTecActorMatterAgingItem(grp);

                var refItem = grp.First();
                // ActorId and ActorName come from the group's first row, which the sort makes the
                // row with the smallest name.
                itemActor.ActorId = refItem.MatterERDId;
                itemActor.ActorName = refItem.MatterERDName;

                res.AgingItems.Add(itemActor);
            }
            res.ComputeSums();

            return res;
        }
    }
}
