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
    public class ARTecAgingByClientReport : TecAgingReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARTecAgingByClientReport class
        /// </summary>
        /// <param name="context">user context</param>
        public ARTecAgingByClientReport(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 1036; // RpTecActorAging.ObjectTemplateId;
        }

        /// <summary>
        /// The parent id is the matter aging template, whose data this report regroups per client.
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
            // Ordering is by client number while grouping is by client id, so clients appear in
            // number order; a client whose items carry different numbers would appear at its first
            // sorted position.
            foreach (var group in aging.AgingItems.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                var actorAging = new RpTecActorAgingItem(group);
                // Each group is non-empty, so First is safe; client id, name, number and phone all
                // come from this one item.
                var element = group.First();
                actorAging.ActorId = element.MatterClientId;
                actorAging.ActorName = element.MatterClientName;
                actorAging.ActorNumber = element.MatterClientNumber;
                actorAging.ActorPhone = element.MatterClientPhone;
                ret.AgingItems.Add(actorAging);
            }
            // Sums are computed after all client groups are added, so the totals cover every
            // client.
            ret.ComputeSums();
            return ret;
        }
    }
}
