/*
 * Regroups the transaction-level aging detail from APAgingDetailReport into one summary row per
 * matter client. FetchData takes the base result, keeps its RpTransAgingItem entries, orders them
 * by client number and groups them by client id. It then wraps each group in an RpActorAgingItem
 * and hands the new list to AssignSums on a fresh RpDetailAging that carries over the base
 * Intervals.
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
    /// APAgingDetailByClientReport class
    /// </summary>
    public class APAgingDetailByClientReport : APAgingDetailReport, IReportBuilder
    {
        #region Constructors

        /// <summary>
        /// Constructor of APAgingDetailByClientReport <see cref="APAgingDetailByClientReport">APAgingDetailByClientReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        public APAgingDetailByClientReport(Context context)
            : base(context)
        { }
        #endregion
        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.GetReportSystemId"/>
        /// </summary>
        public override int GetReportSystemId()
        {
            return 1063;
        }

        public override int GetParentSystemId()
        {
            // This is the same value APAgingDetailByMatterReport returns as its own report id.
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
            // Only the Intervals and the transaction items of the base result are used below.
            var agingResult = base.FetchData(progress, cancellationToken) as RpDetailAging;
            var result = new RpDetailAging();
            result.Intervals = agingResult.Intervals;
            result.AgingItems = new List<RpAmountAgingItem>();

            // Entries that are not RpTransAgingItem are dropped. GroupBy keeps the order in which
            // keys first appear, so the groups come out by ascending client number. For example,
            // items with client ids 8, 8, 5 and numbers 20, 20, 10 yield the group for id 5 first.
            foreach (var group in (from x in agingResult.AgingItems.OfType<RpTransAgingItem>() orderby x.MatterClientNumber select x).GroupBy(y => y.MatterClientId))
            {
                var groupItem = new RpActorAgingItem(group);
                // GroupBy never yields an empty group, so First() always finds an item. The client
                // fields come from the group's first transaction.
                groupItem.ActorId = group.First().MatterClientId;
                groupItem.ActorName = group.First().MatterClientName;
                groupItem.ActorNumber = group.First().MatterClientNumber;
                groupItem.ActorPhone = group.First().MatterClientPhone;
                result.AgingItems.Add(groupItem);
            }
            // Totals are computed over the grouped rows, not over the base transaction list.
            result.AssignSums(result.AgingItems);
            return result;
        }
        #endregion
    }
}
