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
    /// Report builder for AR Aging for Matters
    /// </summary>
    public class ARAgingDetailByMatterReport : ARAgingDetailReport, IReportBuilder
    {
        /// <summary>
        /// initializes a new instance of ARAgingDetailByMatterReport class
        /// </summary>
        /// <param name="context">user context</param>
        public ARAgingDetailByMatterReport(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Get the object template id used in the JCore.ReportTemplate table
        /// </summary>
        /// <returns>the object template id</returns>
        public override int GetReportSystemId()
        {
            return 1058; // RpMatterAging.ObjectTemplateId;
        }

        public override int GetParentSystemId()
        {
            return 1058; // RpDetailAging.ObjectTemplateId;
        }

        /// <summary>
        /// Name under which the report template binds this data.
        /// </summary>
        public override string DataName
        {
            get { return "Data"; }
        }

        /// <summary>
        /// Create data
        /// </summary>
        /// <returns>report data</returns>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The cast relies on the base builder returning an RpDetailAging; any other type
            // yields null and the next line throws.
            RpDetailAging aging = base.FetchData(progress, cancellationToken) as RpDetailAging;
            RpDetailAging ret = new RpDetailAging();
            ret.Intervals = aging.Intervals;
            ret.AgingItems = new List<RpAmountAgingItem>();
            // OfType keeps only transaction items and drops any other aging item kind; the rest
            // are ordered by matter number and grouped by matter id.
            foreach (var group in aging.AgingItems.OfType<RpTransAgingItem>().OrderBy(x => x.MatterMatterNumber).GroupBy(x => x.MatterMatterId))
            {
                ret.AgingItems.Add(new RpMatterAgingItem(group));
            }
            // Totals are assigned from the new per-matter list, so they reflect the grouped items
            // rather than the source list.
            ret.AssignSums(ret.AgingItems);
            return ret;
        }
    }
}
