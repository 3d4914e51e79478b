using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Threading;
using OBVATO.Reporting.Data;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Report builder for AR Aging for Third Parties
    /// </summary>
    public class ARTecAgingByERCReport : TecAgingReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARTecAgingByERCReport class
        /// </summary>
        /// <param name="context">user context</param>
        public ARTecAgingByERCReport(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 1037; // RpTecActorAging.ObjectTemplateId;
        }

        /// <summary>
        /// The parent id is the matter aging template, whose data this report regroups.
        /// </summary>
        public override int GetParentSystemId()
        {
            return 1035; // RpTecMatterAging.ObjectTemplateId;
        }

        /// <summary>
        /// Create data
        /// </summary>
        /// <returns>report data</returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The cast relies on the base builder returning an RpTecMatterAging; any other type
            // yields null and the next line throws.
            RpTecMatterAging aging = base.FetchData(progress, cancellationToken) as RpTecMatterAging;
            RpTecActorAging ret = new RpTecActorAging();
            ret.Intervals = aging.Intervals;
            ret.AgingItems = new List<RpTecActorAgingItem>();
            // Items are sorted by name before grouping by id, so groups come out in name order;
            // GroupBy keeps the order in which each key first appears. Two entities sharing a name
            // stay separate groups.
            foreach (var group in aging.AgingItems.OrderBy(x=>x.MatterERCName).GroupBy(x=>x.MatterERCId))
            {
                var actorAging = new RpTecActorAgingItem(group);
                // Every group holds at least one item, so First never throws; the id and name are
                // taken from that item.
                var element = group.First();
                actorAging.ActorId = element.MatterERCId;
                actorAging.ActorName = element.MatterERCName;
                ret.AgingItems.Add(actorAging);
            }
            // Totals are computed only after every group has been added, so they cover all
            // entities.
            ret.ComputeSums();
            return ret;
        }
    }
}
