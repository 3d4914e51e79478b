/*
 * Builds two reports from ledger data. TecDetailsReport runs four work-in-progress aging queries,
 * one for each combination of the billable and outlay flags, and adds each matter's amounts into
 * one shared dictionary of RpTecMatterDetails keyed by matter id. It then adds receivables from an
 * ARSummaryReport, loaded in batches of matter ids. PreLoadMatter fills that dictionary in bulk
 * before each pass, so the GetMatter overloads mostly return cached entries. ARCashTransReport
 * loads cash-mode client and trust sub-ledger transactions for the date range and the chosen
 * matters.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class TecDetailsReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// The base report gets an unrestricted context, and the data queries run with it. The
        /// caller's context is kept in UserContext, which FetchData uses only to build the
        /// restrictions text in the subtitle.
        /// </summary>
        public TecDetailsReport(Context context)
            : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context)) {
            this.Title = "Liste des travaux en cours";
            this.SubTitle = "";
            this.UserContext = context;
        }

        /// <summary>
        /// The chained constructor runs first, so the title and the contexts are already set when
        /// the range is assigned.
        /// </summary>
        public TecDetailsReport(Context context, DateRange range)
            : this(context) {
            this.Dates = range;
        }

        /// <summary>
        /// When non-empty, these ids select the activities directly, and the matter and start-date
        /// filters are skipped.
        /// </summary>
        public int[] ActivityIds { get; set; }

        /// <summary>
        /// Extra criteria that FetchData adds first to the base criteria, but only when they are
        /// not empty.
        /// </summary>
        public ICriteria TECAgingReportCriteria { get; set; }

        public override int GetReportSystemId() {
            return 227;
        }

        /// <summary>
        /// Unlisted view types fall through the switch and return 0; the Matter, EmployeeCode and
        /// Client views share view 7.
        /// </summary>
        public override int GetReportViewSystemId(int viewTypeId) {
            TECAgingReportType tECAgingReportType = (TECAgingReportType)viewTypeId;
            int result = 0;
            switch (tECAgingReportType) {
                case TECAgingReportType.Matter:
                case TECAgingReportType.EmployeeCode:
                case TECAgingReportType.Client:
                    result = 7;
                    break;
                case TECAgingReportType.Employee:
                    result = 12;
                    break;
                case TECAgingReportType.EmployeeMatter:
                    result = 11;
                    break;
                case TECAgingReportType.ERC:
                    result = 10;
                    break;
            }

            return result;
        }

        public override ReportBuilderParams GetAvailableParams() {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null) {
            // The date text is used only when no subtitle was set before.
            if (string.IsNullOrEmpty(this.SubTitle)) {
                this.SubTitle = this.GetDatesString();
            }

            // Puts the restrictions text above the subtitle; Trim drops the leading newline when
            // the restrictions text is empty.
            this.SubTitle = (BTRpData.GetStatsRestrictionsSubTitle(this.UserContext) + Environment.NewLine + this.SubTitle).Trim();
            RpTecMatterDetails matter = null;
            // Maps matter id to its details, or to null for a matter that could not be created or
            // is not invoicable. All four aging passes and the receivables pass add into the same
            // objects through this map.
            Dictionary<int, RpTecMatterDetails> dictionary = new Dictionary<int, RpTecMatterDetails>();
            Criteria criteria = new Criteria();
            if (this.TECAgingReportCriteria != null && !this.TECAgingReportCriteria.IsEmpty) {
                criteria.Add(this.TECAgingReportCriteria);
            }

            // Activity ids take precedence. Without them, and with no matter ids, the base matter
            // filter and a start date apply. With matter ids, the Matter entity is filtered by id
            // and no start date is added.
            if (ActivityIds != null && ActivityIds.Length != 0) {
                criteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, ActivityIds, Criterion.Operators.In, null));
            }
            else if (MatterIds == null || MatterIds.Length == 0) {
                AddMatterCriteria(criteria, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
                if (Dates.Start.HasValue) {
                    // Only the start is bounded here, because each aging query receives Dates.End
                    // as its limit date.
                    BTCriteria.AddDateRangeCriteria(criteria, IndexedDataEntity.Activity, IndexedActivityAttributes.TecDate, new DateRange(Dates.Start, null));
                }
            }
            else {
                criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, MatterIds, Criterion.Operators.In, null));
            }

            ICriteria criteria2 = null;
            TECAgingReport tECAgingReport = null;
            // Each pass joins the base criteria with one billable/outlay pair: non-billable fees
            // go to TecFeeJur, billable fees to TecFee, non-billable outlays to TecOutlayJur and
            // billable outlays to TecOutlay. Every amount also goes into TecTotal and CreditUsed.
            // Example: 100 of billable fees and 20 of non-billable outlays give TecFee 100,
            // TecOutlayJur 20, TecTotal 120 and CreditUsed 120 before receivables.
            ICriteria[] criterias = new ICriteria[3]
            {
                criteria,
               new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, false),
                new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, false)
            };
            criteria2 = BTCriteria.JoinCriteria(criterias);
            tECAgingReport = BTTEC.GetTECAgingReport(TECAgingReportType.Matter, Dates.End, Context, null, null, null, criteria2);
            // Loads in bulk the matters this pass adds, so the GetMatter calls in the loop find
            // them already cached.
            PreLoadMatter(tECAgingReport.Select((TECAgingReportItem x) => x.MatterId), dictionary);
            foreach (TECAgingReportItem item in tECAgingReport) {
                matter = GetMatter(item.MatterId, dictionary);
                // A null entry means the matter was skipped, so its aging amount is dropped.
                if (matter != null) {
                    decimal agingTotal = item.AgingTotal;
                    matter.TecFeeJur += agingTotal;
                    matter.CreditUsed += agingTotal;
                    matter.TecTotal += agingTotal;
                }
            }

            criterias = new ICriteria[3]
            {
                criteria,
                new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true),
                new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, false)
            };
            criteria2 = BTCriteria.JoinCriteria(criterias);
            tECAgingReport = BTTEC.GetTECAgingReport(TECAgingReportType.Matter, Dates.End, Context, null, null, null, criteria2);
            PreLoadMatter(tECAgingReport.Select((TECAgingReportItem x) => x.MatterId), dictionary);
            foreach (TECAgingReportItem item2 in tECAgingReport) {
                matter = GetMatter(item2.MatterId, dictionary);
                if (matter != null) {
                    decimal agingTotal2 = item2.AgingTotal;
                    matter.TecFee += agingTotal2;
                    matter.CreditUsed += agingTotal2;
                    matter.TecTotal += agingTotal2;
                }
            }

            criterias = new ICriteria[3]
            {
                criteria,
                new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, false),
                new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)
            };
            criteria2 = BTCriteria.JoinCriteria(criterias);
            tECAgingReport = BTTEC.GetTECAgingReport(TECAgingReportType.Matter, Dates.End, Context, null, null, null, criteria2);
            PreLoadMatter(tECAgingReport.Select((TECAgingReportItem x) => x.MatterId), dictionary);
            foreach (TECAgingReportItem item3 in tECAgingReport) {
                matter = GetMatter(item3.MatterId, dictionary);
                if (matter != null) {
                    decimal agingTotal3 = item3.AgingTotal;
                    matter.TecOutlayJur += agingTotal3;
                    matter.CreditUsed += agingTotal3;
                    matter.TecTotal += agingTotal3;
                }
            }

            criterias = new ICriteria[3]
            {
                criteria,
                new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable, true),
                new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay, true)
            };
            criteria2 = BTCriteria.JoinCriteria(criterias);
            tECAgingReport = BTTEC.GetTECAgingReport(TECAgingReportType.Matter, Dates.End, Context, null, null, null, criteria2);
            PreLoadMatter(tECAgingReport.Select((TECAgingReportItem x) => x.MatterId), dictionary);
            foreach (TECAgingReportItem item4 in tECAgingReport) {
                matter = GetMatter(item4.MatterId, dictionary);
                if (matter != null) {
                    decimal agingTotal4 = item4.AgingTotal;
                    matter.TecOutlay += agingTotal4;
                    matter.CreditUsed += agingTotal4;
                    matter.TecTotal += agingTotal4;
                }
            }

            // The keys include the ids cached with a null value, so receivables are queried for
            // them as well.
            List<int> list = dictionary.Keys.ToList();
            {
                // Splits the ids into batches of at most 999, which bounds the size of each In
                // list.
                foreach (IEnumerable<int> item5 in list.Partition(999)) {
                    ARSummaryReport aRSummaryReport = new ARSummaryReport(Context);
                    aRSummaryReport.LimitDate = Dates.End;
                    Criteria criteria3 = new Criteria();
                    List<SubLedgerTransactionType> list2 = new List<SubLedgerTransactionType>();
                    list2.AddRange(BTSubLedgerTransaction.ClientTransactionTypes);
                    list2.AddRange(BTSubLedgerTransaction.TrustTransactionTypes);
                    criteria3.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, list2.Select((SubLedgerTransactionType x) => (int)x).ToArray(), Criterion.Operators.In, null));
                    criteria3.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, item5.ToArray(), Criterion.Operators.In, null));
                    aRSummaryReport.Load(criteria3);
                    foreach (ARSummaryReportItem item6 in aRSummaryReport) {
                        matter = GetMatter(item6.MatterId, dictionary);
                        if (matter != null) {
                            // Example: invoiced 1000, credit 0, other 50, radiation 0 and payment
                            // 400 give CAR 650. CAR is assigned, while CreditUsed is added to, so
                            // 650 goes on top of the work-in-progress amounts.
                            matter.CAR = item6.Invoiced + item6.Credit + item6.Other + item6.Radiation - item6.Payment;
                            matter.CreditUsed += matter.CAR;
                        }
                    }
                }

                // The list also holds a null entry for each matter id that was skipped.
                return dictionary.Values.ToList();
            }
        }

        /// <summary>
        /// Returns 0 in every case; the count is not computed.
        /// </summary>
        public override long GetCount() {
            return 0L;
        }

        public override string DataName {
            get {
                return "Tec";
            }
        }

        public Context UserContext { get; set; }

        /// <summary>
        /// Except returns only the distinct ids not yet in the map. Each batch loads its matters
        /// with their intervenors, and the intervenors' classifications are attached first. An id
        /// that does not load gets no entry here, so GetMatter(int) later creates that matter one
        /// at a time.
        /// </summary>
        private void PreLoadMatter(IEnumerable<int> ids, Dictionary<int, RpTecMatterDetails> data) {
            IEnumerable<int> enumerable = ids.Except(data.Keys).ToList();
            if (enumerable.Any()) {
                using (IEnumerator<IEnumerable<int>> enumerator = enumerable.Partition(999).GetEnumerator()) {
                    while (enumerator.MoveNext()) {
                        IEnumerable<int> current = enumerator.Current;
                        MatterCollection matterCollection = new MatterCollection(Context);
                        // Load is called only for a non-empty batch; the related loads still run
                        // on the collection either way.
                        if (current.Any()) {
                            matterCollection.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, current.ToArray(), Criterion.Operators.In, null));
                        }

                        IntervenorCollection intervenorCollection = matterCollection.LoadRelatedIntervenors();
                        ClassificationItemLinkCollection classifications = intervenorCollection.LoadRelatedClassifications();
                        intervenorCollection.AssignClassifications(classifications);
                        matterCollection.AssignIntervenors(intervenorCollection);
                        foreach (Matter item in matterCollection) {
                            GetMatter(item, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a cache miss, creates the matter through MatterCreator. The result is cached even
        /// when it is null, so a missing or non-invoicable matter is never looked up again.
        /// </summary>
        private RpTecMatterDetails GetMatter(int matterId, Dictionary<int, RpTecMatterDetails> data) {
            RpTecMatterDetails matter = null;
            if (!data.TryGetValue(matterId, out matter)) {
                Matter matter2 = Singleton<MatterCreator>.Instance.Create(matterId, Context);
                if (matter2 != null) {
                    if (!PricingModeIds.IsNotInvoicable(matter2.PricingModeSystemId)) {
                        matter = new RpTecMatterDetails(matter2);
                        CreditLimitInfo creditLimitInfo = BTMatter.GetCreditLimitInfo(matter2);
                        if (creditLimitInfo != null) {
                            matter.HasCreditLimit = creditLimitInfo.IsUsedCreditLimit();
                            // The limit is read only when the credit limit is used, and a missing
                            // price becomes 0.
                            if (matter.HasCreditLimit) matter.CreditLimit = creditLimitInfo.CreditPriceLimit ?? 0;
                        }
                    }
                }

                data[matterId] = matter;
            }

            return matter;
        }

        /// <summary>
        /// Same caching rules as the id overload, but it builds the details from an already loaded
        /// Matter and never calls MatterCreator.
        /// </summary>
        private RpTecMatterDetails GetMatter(Matter matter, Dictionary<int, RpTecMatterDetails> data) {
            RpTecMatterDetails matter2 = null;
            if (!data.TryGetValue(matter.Id, out matter2)) {
                if (!PricingModeIds.IsNotInvoicable(matter.PricingModeSystemId)) {
                    matter2 = new RpTecMatterDetails(matter);
                    CreditLimitInfo creditLimitInfo = BTMatter.GetCreditLimitInfo(matter);
                    if (creditLimitInfo != null) {
                        matter2.HasCreditLimit = creditLimitInfo.IsUsedCreditLimit();
                        if (matter2.HasCreditLimit) matter2.CreditLimit = creditLimitInfo.CreditPriceLimit ?? 0;
                    }
                }

                data[matter.Id] = matter2;
            }

            return matter2;
        }
    }
    public class ARCashTransReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Like TecDetailsReport, the transactions are loaded with the unrestricted context.
        /// </summary>
        public ARCashTransReport(Context context)
            : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context)) {
            this.Title = "Registre des transactions en espèces";
        }

        public override int GetReportSystemId() {
            return 233;
        }

        public override ReportBuilderParams GetAvailableParams() {
            return base.GetAvailableParams();
        }

        /// <summary>
        /// The client and trust transactions of the period paid or received in cash, for the chosen
        /// matters, by date then id: the client account lines first, then the trust ones.
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null) {
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();

            var criteria = new Criteria();
            // The filter needs cash mode and a type from either the client or the trust list;
            // Distinct removes types that appear in both lists.
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, SubLedgerTransactionMode.Cash, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType,
                BTSubLedgerTransaction.ClientTransactionTypes.Concat(BTSubLedgerTransaction.TrustTransactionTypes).Distinct().ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            // The date and matter filters come from the base report helpers, which use its own
            // date range and matter selection.
            AddDateRangeCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate);
            AddMatterCriteria(criteria, LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId);

            var transactions = new SubLedgerTransactionCollection(Context);
            transactions.Load(criteria);

            var result = new List<RpARCashTrans>();
            // OfType splits the loaded collection. A transaction that is neither a client nor a
            // trust transaction does not appear in the result.
            foreach (var trans in transactions.OfType<ClientTransaction>().OrderBy(x => x.TransDate).ThenBy(x => x.Id))
                result.Add(new RpARCashTrans(trans));
            foreach (var trans in transactions.OfType<TrustTransaction>().OrderBy(x => x.TransDate).ThenBy(x => x.Id))
                result.Add(new RpARCashTrans(trans));
            return result;
        }

        /// <summary>
        /// Returns 0 in every case, as in TecDetailsReport.
        /// </summary>
        public override long GetCount() {
            return 0L;
        }

        public override string DataName {
            get {
                return "Transactions";
            }
        }
    }
}
