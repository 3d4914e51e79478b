/*
 * Builds the AR detail aging report as an RpDetailAging. FetchData turns the configured aging
 * intervals into column labels and adds the selected matters to the query criteria. It then pages
 * through BTAccountAging detail rows, attaching each row's sub-ledger transaction.
 * ARAgingDetailByClientReport, ARAgingDetailByERCReport and ARAgingDetailByERDReport call this
 * FetchData and regroup its transaction rows, so the item type produced here is what they select
 * on. PresetCriteria carries the filter between the caller and FetchData, and FetchData may set
 * it.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Core.MetaData;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Reporting.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ARAgingDetailReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base class is built with PermissionManager's unrestricted context for the given
        /// context, and the report's queries run with that context.
        /// </summary>
        public ARAgingDetailReport(Context context)
            : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            Title = JCReportingStrings.ARAgingReportModalTitle;
        }

        public override int GetReportSystemId()
        {
            return 271;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Exposes the info-bureau and matter choices in addition to the base parameters.
            return base.GetAvailableParams() | ReportBuilderParams.InfoBureauChoice | ReportBuilderParams.MatterChoice;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var report = new RpDetailAging();
            var items = new List<RpAmountAgingItem>();
            var intervals = new List<string>();
            // fill report header
            SubTitle = GetDatesString() + Environment.NewLine + SubTitle;
            SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) +
                Environment.NewLine + SubTitle).Trim();

            var ints = BTAccountAging.GetIntervals(Context);
            if (ints != null)
            {
                foreach (var currentInterval in ints)
                {
                    // A zero upper bound selects the open-ended format. For example, (31, 60)
                    // gives the from-to label with both values, and (120, 0) gives the more-than
                    // label with 120 alone.
                    var text = currentInterval.Item2 != 0
                        ? string.Format(JCReportingStrings.TxtAging_X_to_Y, currentInterval.Item1,
                            currentInterval.Item2)
                        : string.Format(JCReportingStrings.TxtAgingMore_X, currentInterval.Item1);
                    intervals.Add(text);
                }
            }


            // A matter restriction is added only when MatterIds is non-null and non-empty.
            // Otherwise PresetCriteria is passed to the query as it stands, possibly null.
            if (PresetCriteria == null)
            {
                Criteria topCriteria = new Criteria();

                if (MatterIds != null)
                {
                    if (MatterIds.Any())
                    {
                        AddMatterCriteria(topCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);
                        // Storing the criteria on the instance means that, on any later call, the
                        // same object goes through the else branch.
                        this.PresetCriteria = topCriteria;
                    }
                }
            }
            else
            {
                if (MatterIds != null)
                {
                    if (MatterIds.Any())
                    {
                        // The matter criterion is added to the caller's own criteria object.
                        AddMatterCriteria(PresetCriteria as Criteria, IndexedDataEntity.Matter, StandardAttributes.Id);
                    }
                }
            }

            // Paging stops only on an empty page; offset grows by limit each pass. For example,
            // 1,200 rows take queries at 0 (1000 rows), 1000 (200 rows) and 2000 (none).
            var offset = 0;
            var limit = 1000;

            bool hasData = true;
            while (hasData)
            {
                // The first argument is false here and true in the AP detail builder. Only
                // Dates.End is used, as the as-of date for the aging.
                var transactions = BTAccountAging.GetAccountAgingReport(
                    false,
                    AccountAgingReportType.Detail,
                    Dates.End,
                    Context, null, //fSort,
                    null, //fFilterAttributes,
                    null, //fFilters,
                    PresetCriteria, //fCriteria,
                    null, //fHeaders,
                    (uint)limit,
                    (uint)offset);

                hasData = transactions.Any();
                if (hasData)
                {

                    // The page's transactions are fetched in one load by id, so each page costs
                    // two queries in all.
                    var lt = new SubLedgerTransactionCollection(Context);

                    if (hasData)
                    {
                        var filTrans = new Criteria();
                        filTrans.Add(new Criterion(LedgerEntity.SubLedgerTransaction,
                            StandardAttributes.Id,
                            transactions.Select(x => x.TransactionId).ToArray(),
                            Criterion.Operators.EqualTo), Criteria.LogicalOperartors.And);
                        lt.Load(filTrans);
                    }

                    // A row whose transaction id is not among the loaded ids makes the indexer
                    // below throw KeyNotFoundException.
                    var dicTrans = lt.ToDictionary(x => x.Id);

                    foreach (var accountAgingReportItem in transactions)
                    {
                        items.Add(new RpTransAgingItem(accountAgingReportItem, dicTrans[accountAgingReportItem.TransactionId]));
                    }
                }

                offset += limit;
            }

            report.AgingItems = items;
            report.Intervals = intervals;

            return report;
        }

        public override long GetCount()
        {
            // detail report can be very very long
            return 0;
        }


        public override string DataName
        {
            get { return "Transactions"; }
        }

        /// <summary>
        /// Fills the trust fee for this single matter from ComputeTrustSummary. Credit-limit fields
        /// are set only when credit-limit info exists and reports its limit in use; a missing price
        /// becomes zero.
        /// </summary>
        protected virtual RpARMatterAgingItem GetMatterAging(Matter m)
        {
            var item = new RpARMatterCollectAgingItem(m);

            item.AdvanceFee = BTFinancial.ComputeTrustSummary(new[] { m.Id }, Context).Fee;

            var info = BTMatter.GetCreditLimitInfo(m);
            if (info != null)
            {
                item.HasCreditLimit = info.IsUsedCreditLimit();
                if (item.HasCreditLimit)
                    item.CreditLimit = info.CreditPriceLimit.GetValueOrDefault();
            }
            return item;
        }

        #region Properties
        /// <summary>
        /// Filter for the aging query; FetchData may create it from the selected matters when it is
        /// null, or add to it when it is set.
        /// </summary>
        public ICriteria PresetCriteria { get; set; }
        #endregion

        public override int GetReportViewSystemId(int viewTypeId)
        {
            // Unlisted types, including Detail, leave result at 0.
            var viewType = (AccountAgingReportType)viewTypeId;

            var result = 0;

            switch (viewType)
            {
                case AccountAgingReportType.Client:
                    result = 7;
                    break;
                case AccountAgingReportType.ERD:
                    result = 12;
                    break;
                case AccountAgingReportType.ERC:
                    result = 11;
                    break;
                case AccountAgingReportType.Payer:
                    result = 10;
                    break;
            }
            return result;
        }
    }
}
