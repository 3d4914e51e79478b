/*
 * Turns the base aging detail into one RpActorAgingItem per MatterERCId, ordered by MatterERCName.
 * The grouped rows replace the transaction items in a new RpDetailAging that keeps the base
 * Intervals, and AssignSums then totals them. Unlike the by-client variant, only the id and the
 * name are copied onto each group row.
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
    /// APAgingDetailByERCReport class
    /// </summary>
    public class APAgingDetailByERCReport : APAgingDetailReport, IReportBuilder
    {
        #region Constructors

        /// <summary>
        /// Constructor of APAgingDetailByERCReport <see cref="APAgingDetailByERCReport">APAgingDetailByERCReport</see>
        /// </summary>
        /// <param name="context">current context</param>
        public APAgingDetailByERCReport(Context context)
            : base(context)
        { }
        #endregion
        #region IReportBuilder Members
        /// <summary>
        /// <see cref="IReportBuilder.GetReportSystemId"/>
        /// </summary>
        public override int GetReportSystemId()
        {
            return 1064;
        }

        public override int GetParentSystemId()
        {
            // This is the report id of APAgingDetailByMatterReport.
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

            // Sorting happens by name while grouping happens by id, so groups appear in the name
            // order of their first item. Two ids that share a name still form separate groups.
            foreach (var group in (from x in agingResult.AgingItems.OfType<RpTransAgingItem>() orderby x.MatterERCName select x).GroupBy(y => y.MatterERCId))
            {
                var groupItem = new RpActorAgingItem(group);
                // The id and name are read from the group's first transaction, which always exists
                // because GroupBy produces no empty groups.
                groupItem.ActorId = group.First().MatterERCId;
                groupItem.ActorName = group.First().MatterERCName;
                result.AgingItems.Add(groupItem);
            }
            // Sums are taken over the new per-ERC rows.
            result.AssignSums(result.AgingItems);
            return result;
        }
        #endregion


    }
}
