/*
 * Builds a bad-debt provision report per matter from the provision entries in the sub-ledger and
 * the matter-level aging report. First it loads provision transactions within the date bounds,
 * groups them by matter, and keeps only matters whose billed summary shows a non-zero provision.
 * MatterIds is then replaced by those matter ids, and the aging report is paged through for just
 * those matters, each row becoming an item with its total, provision and last invoice and payment
 * dates. Each matter that still has a provision but produced no aging row is then added with a
 * zero total, with its dates looked up one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Patterns;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;


namespace OBVATO.Reporting.Builder
{
    public class ARPRovisionReport : BaseReport, IReportBuilder
    {
        //
        // Construteur
        //
        public ARPRovisionReport(Context context) : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context))
        {
            this.Title = JCReportingStrings.ARAgingReportModalTitle;
        }

        //
        // Interface impl.
        //
        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARRadiationReport;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice
                                             | ReportBuilderParams.DateRange;
        }

        /// <summary>
        /// Matter selection is limited to three kinds: Summary, Client and Matter.
        /// </summary>
        public override int[] GetMatterTypeChoicesAllowed()
        {
            var types = new List<int>();
            types.Add((int)MatterType.Summary);
            types.Add((int)MatterType.Client);
            types.Add((int)MatterType.Matter);
            return types.ToArray();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var report = new RpARRadiationReport();
            var aging = new List<RpARMatterAgingItem>();
            SubTitle = GetDatesString() + Environment.NewLine + SubTitle;
            SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();
            // PresetCriteria is filled in the same way as in the payor aging report, but the
            // queries further down are built from criteriaSub and criteria2.
            if (PresetCriteria == null)
            {
                var criteria = new Criteria();
                if (MatterIds != null && MatterIds.Any())
                {
                    AddMatterCriteria(criteria, null, AccountAgingReportAttributes.MatterId);
                    PresetCriteria = criteria;
                }
            }
            else
            {
                if (MatterIds != null && MatterIds.Any())
                {
                    AddMatterCriteria(PresetCriteria as Criteria, null,
                        AccountAgingReportAttributes.MatterId);
                }
            }
            #region ln:2724 -2777
            List<int> remainingIds = new List<int>();
            var subLedger = new IndexedSubLedgerTransactionCollection(Context);
            var criteriaSub = new Criteria();
            // The matter filter is built on an aging-report attribute but added to the sub-ledger
            // query.
            if (MatterIds != null && MatterIds.Any())
            {
                AddMatterCriteria(criteriaSub, null,
                    AccountAgingReportAttributes.MatterId);
            }

            // Only provision-type transactions are loaded.
            criteriaSub.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction,
                IndexedSubLedgerTransactionAttributes.Type, (int)SubLedgerTransactionType.Provision,
                Criterion.Operators.Equal));
            // With no start or end date no date condition is added and all provision entries are
            // read.
            if (Dates.Start != null || Dates.End != null)
            {
                // Without an end date, or when start and end are the same day, the start date
                // becomes the upper limit: with both dates set to March 31, only entries dated
                // March 31 or earlier are kept.
                if ((Dates.End == null) || ((Dates.End != null) && (Dates.Start != null) && Dates.Start.Value == Dates.End.Value))
                {
                    criteriaSub.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction,
                            IndexedSubLedgerTransactionAttributes.Date, Dates.Start.Value,
                            Criterion.Operators.LessThanOrEqual),
                        Criteria.LogicalOperartors.And);
                }
                else
                {
                    // Otherwise the transaction date is limited to on or before each bound that is
                    // set.
                    if (Dates.Start == null)
                        criteriaSub.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction,
                                IndexedSubLedgerTransactionAttributes.Date, Dates.End.Value,
                                Criterion.Operators.LessThanOrEqual),
                            Criteria.LogicalOperartors.And);
                    else
                    {
                        criteriaSub.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction,
                                IndexedSubLedgerTransactionAttributes.Date, Dates.Start.Value,
                                Criterion.Operators.LessThanOrEqual),
                            Criteria.LogicalOperartors.And);
                        criteriaSub.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction,
                                IndexedSubLedgerTransactionAttributes.Date, Dates.End.Value,
                                Criterion.Operators.LessThanOrEqual),
                            Criteria.LogicalOperartors.And);
                    }
                }
            }

            subLedger.Load(criteriaSub);
            var provisions = new Dictionary<int, decimal>();
            // Entries are grouped by matter, and a missing matter id falls into group 0; because
            // the grouping keys are unique, provisions.Add below can never meet a duplicate key.
            foreach (var provLine in subLedger.GroupBy((x) => x.CastTo<IndexedSubLedgerTransaction>().MatterId.GetValueOrDefault()))
            {
                var matterId = provLine.Key;
                // The provision amount comes from the billed summary over the selected dates, one
                // call per matter, not from the totals of the loaded lines.
                var summary = BTFinancial.ComputeClientBilledSummary(new List<int> { matterId }, Context, Dates);
                if (summary.Provision.AmountIsZero())
                {
                    // Matters whose provision nets to zero are set aside here and get no row in
                    // the report.
                    remainingIds.Add(matterId);
                    // A ajouter en rang rge, mais montant de provisiion est zero, uniquement RDP sans Prov
                }
                else
                {
                    provisions.Add(provLine.Key, summary.Provision);
                }
            }
            #endregion
            

            // puis on utilise les ids de matter pour réduire la charge du rapport.
            // et on ajoute aussi les provisions qui ont le solde 0
            MatterIds = provisions.Select(x => x.Key).ToArray();
            // The matter filter for the aging query is rebuilt from MatterIds, which now holds
            // only the matters with a non-zero provision.
            var criteria2 = new Criteria();
            AddMatterCriteria(criteria2, null, AccountAgingReportAttributes.MatterId);
            // Paging works as in the payor report: pages of 10000 rows, stopping on the first
            // empty page.
            var skip = 0;
            var take = 10000;
            var canfetch = true;
            //boucle 16 février 2023
            while (canfetch)
            {
                var accountAgingReport = BTAccountAging.GetAccountAgingReport(
                    false,
                    AccountAgingReportType.Matter,
                    Dates.End,
                    Context,
                    null,
                    null,
                    null,
                    criteria2,
                    null,
                    (uint)take,
                    (uint)skip);
                canfetch = accountAgingReport.Any();
                var matters = new MatterCollection(Context);
                var ids = accountAgingReport.Select(x => x.MatterId).Distinct().ToArray();
                // Matters are loaded only when the page has ids, so an empty final page adds
                // nothing.
                if (ids.Length > 0)
                {
                    matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids, Criterion.Operators.IN),
                        0, 0);
                }
                // Intervenors and actors are attached to the matters before the items are built.
                var related = matters.LoadRelatedIntervenors(null);
                var actors = related.LoadRelatedActors(null);
                related.AssignActors(actors);
                matters.AssignIntervenors(related);
                var mattersDict = matters.ToDictionary(x => x.Id);
                Matter matter = null;
                foreach (var reportItem in accountAgingReport)
                {
                    // Rows whose matter was not loaded are skipped, so that matter stays in
                    // provisions and gets a zero-total row in the loop below.
                    if (!mattersDict.TryGetValue(reportItem.MatterId, out matter)) continue;
                    // Each item copies its total, bad-debt provision and last invoice and payment
                    // dates straight from the aging row.
                    var item = new RpARMatterAgingItem(matter) {AgingTotal = reportItem.AgingTotal, ProvBadDebt = reportItem.ProvBadDebt, LastInvoice = reportItem.LastInvoice, LastPay = reportItem.LastPayment,};
                    var provAmount = provisions.FirstOrDefault(x => x.Key == reportItem.MatterId);
                    // Taking the matter out of provisions stops the loop below from adding it a
                    // second time.
                    provisions.Remove(provAmount.Key);
                    aging.Add(item);
                }
                skip += take;
            }

            // y a un issue avec la gestion des provisons, les provision à zero n'apparaissent pas dans le rapport.
            // donc on crée du rang rge à zero.
            foreach (var provision in provisions)
            {
                // Whatever is left in provisions has a non-zero provision but no aging row, so it
                // gets a row with a zero total and its provision amount.
                var matter = Singleton<MatterCreator>.Instance.Create(provision.Key, Context);
                var item = new RpARMatterAgingItem(matter) { AgingTotal = 0, ProvBadDebt = provision.Value, };
                // The last invoice date is set only when an invoice exists and has a transaction
                // date; otherwise LastInvoice keeps its default.
                var lastInvoice =
                    BTSubLedgerTransaction.GetLastInvoiceFromMatterId(matter.Id, Context);
                if (lastInvoice != null)
                {
                    if (lastInvoice.TransDate != null)
                    {
                        item.LastInvoice = lastInvoice.TransDate.Value;
                    }
                }

                // The last payment date follows the same rule, using the most recent payment-type
                // transaction.
                var lastPayment =
                    BTSubLedgerTransaction.GetLastTransTypeFromMatterId(matter.Id,
                        SubLedgerTransactionType.Payment, Context);
                if (lastPayment != null)
                {
                    if (lastPayment.TransDate != null)
                    {
                        item.LastPay = lastPayment.TransDate.Value;
                    }
                }
                aging.Add(item);
            }

            report.AgingItems = aging;
            return report;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get { return "Transactions"; }
        }

        /// <summary>
        /// Builds a collection aging item with the trust summary's fee as the advance fee; the
        /// credit limit is copied only when the matter has credit-limit info and uses it, with a
        /// missing price read as zero.
        /// </summary>
        protected virtual RpARMatterAgingItem GetMatterAging(Matter m)
        {
            var item = new RpARMatterCollectAgingItem(m);
            {
                item.AdvanceFee = BTFinancial.ComputeTrustSummary(new[] {m.Id}, Context, null).Fee;
                var creditLimitInfo = BTMatter.GetCreditLimitInfo(m);
                if (creditLimitInfo != null) {
                    item.HasCreditLimit = creditLimitInfo.IsUsedCreditLimit();
                    if (item.HasCreditLimit)
                        item.CreditLimit = creditLimitInfo.CreditPriceLimit.GetValueOrDefault();
                }
            }

            return item;
        }

        //
        // Propriété
        //
        public ICriteria PresetCriteria { get; set; }

        /// <summary>
        /// Maps an aging report type to the view used to display it; for example Matter maps to the
        /// Provision view, and any type not listed maps to None.
        /// </summary>
        public override int GetReportViewSystemId(int viewTypeId)
        {
            var type = (AccountAgingReportType)viewTypeId;
            var viewType = (int)ReportViewSystemType.None;
            switch (type)
            {
                case AccountAgingReportType.Report:
                    viewType = (int)ReportViewSystemType.ARAging;
                    break;
                case AccountAgingReportType.Client:
                    viewType = (int)ReportViewSystemType.ARAgingCreditor;
                    break;
                case AccountAgingReportType.Payer:
                    viewType = (int)ReportViewSystemType.ARAgingPayor;
                    break;
                case AccountAgingReportType.Matter:
                    viewType = (int)ReportViewSystemType.Provision;
                    break;
            }

            return viewType;
        }
    }
}
