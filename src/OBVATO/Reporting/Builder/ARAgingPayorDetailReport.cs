/*
 * Builds the AR aging detail report with one row per transaction and payer. FetchData formats the
 * aging intervals, adds the selected matters to the query criteria, and pages through PayerDetail
 * rows from BTAccountAging. Each row is combined with its loaded sub-ledger transaction and with
 * an actor created from the row's payer id into an RpTransPayorAgingItem. PresetCriteria is the
 * caller's filter, and FetchData may create or extend it. Unlike the other aging builders, this
 * one has no view-id mapping or matter aging helper.
 */
using OBVATO.Core.BusinessTools;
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
    public class ARAgingPayorDetailReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base receives PermissionManager's unrestricted context for the given context, so all
        /// queries below use it instead of the caller's context.
        /// </summary>
        public ARAgingPayorDetailReport(Context context)
            : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            Title = JCReportingStrings.ARAgingReportModalTitle;
        }

        public override int GetReportSystemId()
        {
            return 284;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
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
                    // A zero second value means no upper bound. For example, (61, 90) yields the
                    // from-to label, while (91, 0) yields the more-than label with 91.
                    var text = currentInterval.Item2 != 0
                        ? string.Format(JCReportingStrings.TxtAging_X_to_Y, currentInterval.Item1,
                            currentInterval.Item2)
                        : string.Format(JCReportingStrings.TxtAgingMore_X, currentInterval.Item1);
                    intervals.Add(text);
                }
            }


            // Matter ids affect the query only when the list is non-null and has at least one
            // entry. A new criteria is created and kept on the instance when no preset exists.
            if (PresetCriteria == null)
            {
                Criteria topCriteria = new Criteria();

                if (MatterIds != null)
                {
                    if (MatterIds.Any())
                    {
                        AddMatterCriteria(topCriteria, IndexedDataEntity.Matter, StandardAttributes.Id);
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
                        // Adds the matter criterion to the existing preset criteria object itself.
                        AddMatterCriteria(PresetCriteria as Criteria, IndexedDataEntity.Matter, StandardAttributes.Id);
                    }
                }
            }

            var offset = 0;
            // Pages here hold 10000 rows, ten times the other detail builders. The loop still ends
            // only on an empty page; for example, 25,000 rows take queries at 0, 10000, 20000 and
            // 30000, the last returning nothing.
            var limit = 10000;

            bool hasData = true;
            while (hasData)
            {
                // PayerDetail is requested instead of Detail, which gives each row the PayerId
                // used below.
                var transactions = BTAccountAging.GetAccountAgingReport(
                    false,
                    AccountAgingReportType.PayerDetail,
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
                    // One load per page fetches every transaction whose id is in the page, indexed
                    // by id for the loop.
                    var lt = new SubLedgerTransactionCollection(Context);

                    var filTrans = new Criteria();
                    filTrans.Add(new Criterion(LedgerEntity.SubLedgerTransaction,
                        StandardAttributes.Id,
                        transactions.Select(x => x.TransactionId).ToArray(),
                        Criterion.Operators.EqualTo), Criteria.LogicalOperartors.And);
                    lt.Load(filTrans);

                    var dicTrans = lt.ToDictionary(x => x.Id);

                    foreach (var accountAgingReportItem in transactions)
                    {
                        // An actor is requested for every row, including repeated rows for the
                        // same payer id. The result is passed into the row item along with the
                        // transaction.
                        var payorReportItem = Singleton<ActorCachedCreator>.Instance.Create(accountAgingReportItem.PayerId, Context);

                        // The indexer throws KeyNotFoundException if the row's transaction id was
                        // not among those loaded.
                        items.Add(new RpTransPayorAgingItem(accountAgingReportItem,
                                                                          dicTrans[accountAgingReportItem.TransactionId], payorReportItem)) ;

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

        #region Properties
        /// <summary>
        /// Caller-supplied filter for the payer aging query; a null value may be replaced by a
        /// matter-only criteria during FetchData.
        /// </summary>
        public ICriteria PresetCriteria { get; set; }
        #endregion

    }
}
