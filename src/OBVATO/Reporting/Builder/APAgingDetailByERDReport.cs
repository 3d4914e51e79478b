/*
 * Groups the base aging detail by MatterERDId into RpActorAgingItem rows, ordered by
 * MatterERDName, and returns them in a new RpDetailAging. Only RpTransAgingItem entries from the
 * base result take part. The Intervals are reused and AssignSums totals the grouped list.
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
    /// APAgingDetailByERDReport class
    /// </summary>
    public class APAgingDetailByERDReport : APAgingDetailReport, IReportBuilder
    {
        #region Constructors

        /// <summary>
        /// Constructor of APAgingDetailByERDReport <see cref="APAgingDetailByERDReport">APAgingDetailByERDReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        public APAgingDetailByERDReport(Context context)
            : base(context)
        { }
        #endregion
        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.GetReportSystemId"/>
        /// </summary>
        public override int GetReportSystemId()
        {
            return 1065;
        }

        public override int GetParentSystemId()
        {
            // This points to the report id used by APAgingDetailByMatterReport.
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

            // Entries of other aging item types are discarded by OfType. Because GroupBy preserves
            // first-appearance order, the groups follow ascending MatterERDName. For example,
            // names "B", "A", "B" with ids 4, 9, 4 give group 9 before group 4.
            foreach (var group in (from x in agingResult.AgingItems.OfType<RpTransAgingItem>() orderby x.MatterERDName select x).GroupBy(y => y.MatterERDId))
            {
                var groupItem = new RpActorAgingItem(group);
                // Each group row takes the id and name of its first transaction.
                groupItem.ActorId = group.First().MatterERDId;
                groupItem.ActorName = group.First().MatterERDName;
                result.AgingItems.Add(groupItem);
            }
            // The totals reflect the grouped rows built in the loop.
            result.AssignSums(result.AgingItems);
            return result;
        }
        #endregion
    }
}
