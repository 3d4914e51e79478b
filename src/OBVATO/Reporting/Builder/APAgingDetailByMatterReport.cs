/*
 * Collapses the base aging detail into one RpMatterAgingItem per matter, ordered by matter number.
 * The result is a new RpDetailAging holding the base Intervals and the per-matter rows, which
 * AssignSums totals.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// APAgingDetailByMatterReport class
    /// </summary>
    public class APAgingDetailByMatterReport : APAgingDetailReport, IReportBuilder
    {
        #region Constructors

        /// <summary>
        /// Constructor of APAgingDetailByMatterReport <see cref="APAgingDetailByMatterReport">APAgingDetailByMatterReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        public APAgingDetailByMatterReport(Context context)
            : base(context)
        { }
        #endregion
        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.GetReportSystemId"/>
        /// </summary>
        public override int GetReportSystemId()
        {
            // Both the report id and the parent id return the same value. The client, ERC and ERD
            // variants use this value as their parent id.
            return 1062;
        }

        public override int GetParentSystemId()
        {
            return 1062;
        }

        public override string DataName
        {
            get
            {
                return "Data";
            }
        }
        #endregion

        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.FetchData"/>
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var agingResult = base.FetchData(progress, cancellationToken) as RpDetailAging;
            var result = new RpDetailAging();
            result.Intervals = agingResult.Intervals;
            result.AgingItems = new List<RpAmountAgingItem>();

            // Items are sorted by MatterMatterNumber and grouped by MatterMatterId. Since GroupBy
            // keeps first-appearance order, the rows follow ascending matter number.
            foreach (var group in (from x in agingResult.AgingItems.OfType<RpTransAgingItem>() orderby x.MatterMatterNumber select x).GroupBy(y => y.MatterMatterId))
            {
                // The whole group is passed to RpMatterAgingItem. Unlike the actor variants, no
                // fields are set on it here.
                result.AgingItems.Add(new RpMatterAgingItem(group));
            }
            // Totals are computed over the per-matter rows.
            result.AssignSums(result.AgingItems);
            return result;
        }
        #endregion


    }
}
