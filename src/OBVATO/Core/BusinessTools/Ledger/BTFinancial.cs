/*
 * Computes ledger figures for matters: work-in-progress totals, receivable and payable balances,
 * client and supplier billed summaries, trust summaries, cash received, and how the amounts
 * applied to an invoice split across tax, outlay and fee. Several public entry points come in
 * pairs. One overload takes a matter or matter ids plus a Context and loads data through
 * BTSubLedgerTransaction, a report or an aggregate. The other takes an already loaded transaction
 * sequence and does the arithmetic in memory with LINQ. The class is static and keeps no state
 * apart from two fixed pricing-mode arrays, so its calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;


namespace OBVATO.Core.BusinessTools.Ledger
{
    public static class BTFinancial
    {
        #region WIP & Receivable etc..

        /// <summary>
        /// Compute TEC of matter
        /// </summary>
        public static TecSummary ComputeTEC(Matter matter, DateTime? TecDate = null)
        {
            // The single id is wrapped in an array so the multi-matter overload does the work;
            // matter must not be null, since its Id and Context are read directly.
            return ComputeTEC(new int[] { matter.Id }, matter.Context, TecDate);
        }

        /// <summary>
        /// Loads a TECSummaryAggregate for the context and copies its legal and non-legal fee and
        /// outlay totals, plus Total, onto a new TecSummary. TecDate is stored on the aggregate
        /// before Load is called.
        /// </summary>
        public static TecSummary ComputeTEC(IEnumerable<int> matterIds, Context context, DateTime? TecDate = null)
        {
            TECSummaryAggregate data = new TECSummaryAggregate(context);
            data.TECSummaryDate = TecDate;

            // A null or empty id list leaves criteria null, so no matter criterion is built and
            // Load receives null.
            Criterion criteria = null;
            if (matterIds != null && matterIds.Any())
            {
                criteria = new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In);
            }
            data.Load(criteria);

            TecSummary results = new TecSummary();
            results.LegalFee = data.FeeLegal;
            results.Fee = data.FeeNonLegal;
            results.LegalOutlay = data.OutlayLegal;
            results.Outlay = data.OutlayNonLegal;
            results.Total = data.Total;
            return results;
        }

        public static decimal ComputeReceivable(Matter matter, DateTime? atDate = null)
        {
            return ComputeReceivable(new int[] { matter.Id }, matter.Context, atDate);
        }

        /// <summary>
        /// Compute total amount receivable from these matters
        /// </summary>
        public static decimal ComputeReceivable(IEnumerable<int> matterIds, Context context, DateTime? atDate = null)
        {
            // A date switches to the aging report through ComputeReceivableReport; without one,
            // the balance comes from a transaction aggregate query.
            if (atDate.HasValue)
            { return ComputeReceivableReport(matterIds, context, atDate); }
            else
            {
                Criteria criteria = new Criteria();
                // Receivable types are the client transaction types minus Provision, which
                // IsImpactingReceivable also excludes; the enum values are cast to int for the In
                // criterion.
                IEnumerable<SubLedgerTransactionType> receivableTransTypes = BTSubLedgerTransaction.ClientTransactionTypes.Except(new SubLedgerTransactionType[] { SubLedgerTransactionType.Provision });
                criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction,
                    IndexedSubLedgerTransactionAttributes.Type,
                    receivableTransTypes.Select(x => (int)x).ToArray(),
                    Criterion.Operators.In), Criteria.LogicalOperartors.And);
                // The matter criterion is added only for a non-empty id list; otherwise only the
                // type criterion restricts the query.
                if (matterIds != null && matterIds.Any())
                {
                    criteria.Add(BTSubLedgerTransaction.GetIndexedSubLedgerTransactionAdditionalCriteria(context, matterIds.ToArray()), Criteria.LogicalOperartors.And);
                }
                // SumBalance is nullable, and GetValueOrDefault turns a missing sum into 0.
                return BTSubLedgerTransaction.GetTransactionsAggregate(context, null, null, criteria).SumBalance.GetValueOrDefault();
            }
        }

        public static decimal ComputeReceivable(IEnumerable<SubLedgerTransaction> transactions, DateTime? atDate = null)
        {
            // A null sequence yields 0; otherwise each transaction that passes
            // IsImpactingReceivable adds its Balance.
            if (transactions == null) { return 0; }
            return transactions.Where(x => IsImpactingReceivable(x, atDate)).Sum(x => x.Balance);
        }

        /// <summary>
        /// Decides whether one transaction counts toward the receivable at atDate. The checks run
        /// in order and the first one that matches returns false: canceled, trust type, Provision
        /// or CancelWIP, then a date test that applies only to invoicing types.
        /// </summary>
        public static bool IsImpactingReceivable(SubLedgerTransaction transaction, DateTime? atDate)
        {
            // only not canceled transaction
            if (transaction.IsCanceled) { return false; }

            // only client related transaction
            if (BTSubLedgerTransaction.IsTrustTransaction(transaction.TransType)) { return false; }

            // not provision and WIP cancellation
            if (transaction.TransType == SubLedgerTransactionType.Provision || transaction.TransType == SubLedgerTransactionType.CancelWIP) { return false; }

            // only if not paied before the new facturation date
            if (BTSubLedgerTransaction.TransactionTypeIsFacturation(transaction.TransType) && atDate.HasValue)
            {
                // An invoicing transaction dated after atDate is left out, while one dated exactly
                // at atDate still counts. A missing TransDate becomes DateTime.MinValue, so it is
                // never excluded here. Non-invoicing types such as payments are kept whatever
                // their date.
                if (atDate.Value < transaction.TransDate.GetValueOrDefault()) { return false; }
            }

            return true;
        }

        public static decimal ComputeReceivableReport(IEnumerable<int> matterIds, Context context, DateTime? atDate = null)
        {
            // Sets up a per-matter aging report with SupplierOnly off and LimitDate set to atDate,
            // then sums AgingTotal over the loaded rows.
            AccountAgingReport report = new AccountAgingReport(context);
            report.ReportType = AccountAgingReportType.Matter;
            report.SupplierOnly = false;
            report.LimitDate = atDate;

            // Criteria stays null for a null or empty id list, so the report is loaded without a
            // matter criterion.
            Criteria criteria = null;
            if (matterIds != null && matterIds.Any())
            {
                criteria = new Criteria();
                criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }

            report.Load(criteria, 0, 0);
            return report.Sum(x => x.AgingTotal);
        }

        public static BilledSummary ComputeClientBilledSummary(Matter matter)
        {
            return ComputeClientBilledSummary(new int[] { matter.Id }, matter.Context);
        }

        /// <summary>
        /// Computes the client items billed
        /// </summary>
        public static BilledSummary ComputeClientBilledSummary(IEnumerable<int> matterIds, Context context, DateRange dates = null)
        {
            // Fetches only client transaction types for the matters, optionally within dates. A
            // null result yields an empty BilledSummary. OfType keeps only ClientTransaction
            // instances and drops any other kind.
            IEnumerable<SubLedgerTransaction> transactions = BTSubLedgerTransaction.GetFromMatters(matterIds, context, BTSubLedgerTransaction.ClientTransactionTypes, dates);
            if (transactions == null) { return new BilledSummary(); }
            return ComputeClientBilledSummary(transactions.OfType<ClientTransaction>());
        }

        /// <summary>
        /// Builds the client summary entirely in memory. Invoice-type components are summed
        /// directly, NSF, payments and refunds are negated from TotalPayAmount, and credit notes
        /// and radiations are negated from TotalTransAmount. The final part estimates how much of
        /// the open invoice balance is left for a provision.
        /// </summary>
        public static BilledSummary ComputeClientBilledSummary(IEnumerable<ClientTransaction> transactions)
        {
            BilledSummary result = new BilledSummary();

            // Each of these sums filters again by InvoiceTransactionTypes. Taxes instead goes
            // through ComputeTotalTaxes, which looks at every non-canceled transaction whatever
            // its type.
            result.LegalOutlay = transactions.Where(x => BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(x.TransType)).Sum(x => x.MntOutlayJudicial);
            result.Outlay = transactions.Where(x => BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(x.TransType)).Sum(x => x.MntOutlay);
            result.LegalFee = transactions.Where(x => BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(x.TransType)).Sum(x => x.MntFeeJudicial);
            result.Fee = transactions.Where(x => BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(x.TransType)).Sum(x => x.MntFee);
            result.Taxes = ComputeTotalTaxes(transactions);
            result.Total = transactions.Where(x => BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(x.TransType)).Sum(x => x.TotalTransAmount);

            result.Interest = transactions.Where(x => x.TransType == SubLedgerTransactionType.Interest).Sum(x => x.TotalTransAmount);
            result.NSF = transactions.Where(x => x.TransType == SubLedgerTransactionType.NSF).Sum(x => -1 * x.TotalPayAmount);
            result.Payment = transactions.Where(x => x.TransType == SubLedgerTransactionType.Payment || x.TransType == SubLedgerTransactionType.MultiPayment).Sum(x => -1 * x.TotalPayAmount);
            result.Refund = transactions.Where(x => x.TransType == SubLedgerTransactionType.Refund).Sum(x => -1 * x.TotalPayAmount);
            // ReceivedPayment adds the three negated figures; for example NSF 0, Payment 300 and
            // Refund -20 give 280.
            result.ReceivedPayment = result.NSF + result.Payment + result.Refund;

            result.CreditNote = -1 * transactions.Where(x => x.TransType == SubLedgerTransactionType.Credit).Sum(x => x.TotalTransAmount);
            result.Radiation = -1 * transactions.Where(x => x.TransType == SubLedgerTransactionType.Radiation).Sum(x => x.TotalTransAmount);
            result.Provision = transactions.Where(x => x.TransType == SubLedgerTransactionType.Provision).Sum(x => x.TotalTransAmount);
            // Balance adds the Balance of every transaction except TrustAdvance, TrustWithdraw and
            // Provision, with no canceled test.
            result.Balance = transactions.Where(x => x.TransType != SubLedgerTransactionType.TrustAdvance && x.TransType != SubLedgerTransactionType.TrustWithdraw && x.TransType != SubLedgerTransactionType.Provision).Sum(x => x.Balance);


            // payingBalance collects what remains unpaid on open invoices. availalbeForProvision
            // collects the tax not yet covered by the settled part of each invoice and is
            // subtracted at the end.
            decimal payingBalance = 0;
            decimal availalbeForProvision = 0;

            // invoicesAmounts is the negated Balance total of payments, multi-payments, refunds
            // and credits, used as a pool that is spent against open invoices below. For example,
            // balances of -40 and -10 give a pool of 50.
            decimal? invoicesAmounts = -1 * transactions.Where(x => x.TransType == SubLedgerTransactionType.Payment || x.TransType == SubLedgerTransactionType.MultiPayment || x.TransType == SubLedgerTransactionType.Refund || x.TransType == SubLedgerTransactionType.Credit).Sum(x => x.Balance);
            // Open invoices (Invoice or InvoiceAccounting, neither canceled nor paid) are taken
            // oldest first, so the pool settles earlier invoices before later ones.
            foreach (var invoice in transactions.Where(x => x.TransType == SubLedgerTransactionType.Invoice || x.TransType == SubLedgerTransactionType.InvoiceAccounting).Where(x => !x.IsCanceled && !x.IsPaid).OrderBy(x => x.TransDate).ToList())
            {
                decimal? invoiceBalance = invoice.Balance;
                decimal invoiceTax = 0;
                // The pool is used only while both the invoice balance and the pool are above
                // zero. Example: pool 50 and invoice balance 115 give pay 50, leaving an invoice
                // balance of 65 and an empty pool, so later invoices keep their full balance.
                if (invoiceBalance > 0 && invoicesAmounts > 0)
                {
                    decimal pay = Math.Min(invoiceBalance.GetValueOrDefault(), invoicesAmounts.GetValueOrDefault());
                    invoiceBalance = invoiceBalance - pay;
                    invoicesAmounts = invoicesAmounts - pay;
                }

                payingBalance += invoiceBalance.GetValueOrDefault();

                // An invoice without tax details adds nothing to the uncovered tax but still
                // counts in payingBalance.
                if (invoice.Taxes != null && invoice.Taxes.Taxes != null)
                {
                    decimal totTax = invoice.Taxes.Taxes.Sum(x => x.ComputedTax);
                    invoiceTax += invoice.Taxes.Taxes.Sum(x => x.Adjustment);

                    // invoiceNetAmount is the part of the invoice treated as settled, and
                    // missingTax is tax plus adjustments not covered by it. With total 115, tax 15
                    // and remaining balance 65: net is 50 and missing is -35, so nothing is added.
                    // With no payment, net is 0 and 15 is added.
                    decimal invoiceNetAmount = invoice.TotalTransAmount - invoiceBalance.GetValueOrDefault();
                    decimal missingTax = totTax + invoiceTax - invoiceNetAmount;

                    if (missingTax > 0)
                    {
                        availalbeForProvision += missingTax;
                    }
                }

            }

            // The unpaid total minus uncovered tax minus existing provisions, floored at zero. For
            // example, payingBalance 115, uncovered tax 15 and Provision 20 give 80, while a
            // Provision of 120 gives 0.
            result.AvailableForProvision = Math.Max(0, payingBalance - availalbeForProvision - result.Provision);

            return result;
        }

        /// <summary>
        /// Merges the tax lines of non-canceled transactions by TaxId. The first line with a given
        /// TaxId creates a TaxDetails whose tax is set from GetTax on that transaction's context.
        /// Each line with that TaxId then adds its ComputedTax, Amount and Adjustment. The lookup
        /// is a linear scan, and the output keeps the order of first appearance.
        /// </summary>
        private static IEnumerable<TaxDetails> ComputeTotalTaxes(IEnumerable<ClientTransaction> transactions)
        {
            List<TaxDetails> computedTaxes = new List<TaxDetails>();

            foreach (ClientTransaction transaction in transactions.Where(x => !x.IsCanceled))
            {
                // The Taxes holder and its inner list can each be null; such transactions are
                // skipped.
                if (transaction.Taxes != null && transaction.Taxes.Taxes != null)
                {
                    foreach (TaxDetails tax in transaction.Taxes.Taxes)
                    {
                        TaxDetails computedTax = computedTaxes.FirstOrDefault(x => x.TaxId == tax.TaxId);
                        if (computedTax == null)
                        {
                            computedTax = new TaxDetails();
                            computedTax.SetTax(tax.GetTax(transaction.Context));
                            computedTaxes.Add(computedTax);
                        }
                        computedTax.ComputedTax += tax.ComputedTax;
                        computedTax.Amount += tax.Amount;
                        computedTax.Adjustment += tax.Adjustment;
                    }
                }
            }
            return computedTaxes;
        }

        public static TrustSummary ComputeTrustSummary(IEnumerable<int> matterIds, Context context, DateRange dates = null)
        {
            // Fetches only trust transaction types within dates; a null result yields an empty
            // TrustSummary. The same dates are passed on, so their End also drives the
            // availability cutoff.
            IEnumerable<SubLedgerTransaction> transactions = BTSubLedgerTransaction.GetFromMatters(matterIds, context, BTSubLedgerTransaction.TrustTransactionTypes, dates);
            if (transactions == null) { return new TrustSummary(); }
            return ComputeTrustSummary(transactions.OfType<TrustTransaction>(), dates);
        }

        public static TrustSummary ComputeTrustSummary(IEnumerable<TrustTransaction> transactions, DateRange dates = null)
        {
            TrustSummary result = new TrustSummary();

            if (transactions == null) { return result; }

            // Amount is total transaction amounts minus total paid amounts; Fee and Settlement sum
            // their own columns over the whole sequence.
            result.Amount = transactions.Sum(x => x.TotalTransAmount) - transactions.Sum(x => x.TotalPayAmount);
            result.Fee = transactions.Sum(x => x.MntFee);
            result.Settlement = transactions.Sum(x => x.MntSettlement);

            // Without a range or an End, the cutoff falls back to DateTime.MaxValue, so the cutoff
            // itself excludes nothing. Otherwise only transactions available by End count; End on
            // day 10 excludes one that becomes available on day 11.
            DateTime? dateEnd = dates?.End;
            IEnumerable<TrustTransaction> available = transactions.Where(x => x.DisponibilityDate <= dateEnd.GetValueOrDefault(DateTime.MaxValue));

            result.FeeAvailable = available.Sum(x => x.MntFee);
            result.SettlementAvailable = available.Sum(x => x.MntSettlement);

            return result;
        }

        /// <summary>
        /// Fixed list of the FlatRate, HourlyRate and LegalAid pricing mode ids. The getter returns
        /// this array itself, not a copy.
        /// </summary>
        private static int[] m_PricingMode_IncludingFee = new int[] { PricingModeIds.FlatRate, PricingModeIds.HourlyRate, PricingModeIds.LegalAid };
        public static int[] PricingMode_IncludingFee { get { return m_PricingMode_IncludingFee; } }

        /// <summary>
        /// The same three ids plus ProbonoExludeOutlay, also returned without copying.
        /// </summary>
        private static int[] m_PricingMode_IncludingOutlay = new int[] { PricingModeIds.FlatRate, PricingModeIds.HourlyRate, PricingModeIds.LegalAid, PricingModeIds.ProbonoExludeOutlay };
        public static int[] PricingMode_IncludingOutlay { get { return m_PricingMode_IncludingOutlay; } }

        /// <summary>
        /// Compute total amount payable to suppliers on these matters
        /// 
        /// When atDate is provided, invoices dated after it are ignored
        /// </summary>
        public static decimal ComputePayable(IEnumerable<int> matterIds, Context context, DateTime? atDate = null)
        {
            // Supplier types are fetched without a date range; atDate is applied afterwards, in
            // memory, by IsImpactingPayable.
            return ComputePayable(BTSubLedgerTransaction.GetFromMatters(matterIds, context, BTSubLedgerTransaction.SupplierTransactionTypes), atDate);
        }

        public static decimal ComputePayable(IEnumerable<SubLedgerTransaction> transactions, DateTime? atDate = null)
        {
            if (transactions == null) { return 0; }

            // A null sequence yields 0; otherwise the Balance of each qualifying transaction is
            // summed.
            return transactions.Where(x => IsImpactingPayable(x, atDate)).Sum(x => x.Balance);
        }

        /// <summary>
        /// Only supplier transaction types qualify. Invoicing types dated after atDate are then
        /// dropped, using the same date rule as IsImpactingReceivable, and a missing TransDate
        /// never excludes.
        /// </summary>
        public static bool IsImpactingPayable(SubLedgerTransaction transaction, DateTime? atDate)
        {
            // Not client transaction
            if (!BTSubLedgerTransaction.SupplierTransactionTypes.Contains(transaction.TransType)) { return false; }

            // only if not paied before the new facturation date
            if (BTSubLedgerTransaction.TransactionTypeIsFacturation(transaction.TransType) && atDate.HasValue)
            {
                if (atDate.Value < transaction.TransDate.GetValueOrDefault()) { return false; }
            }

            return true;
        }

        public static BilledSummary ComputeSupplierBilledSummary(Matter matter)
        {
            return ComputeSupplierBilledSummary(new int[] { matter.Id }, matter.Context);
        }

        /// <summary>
        /// Computes the supplier items billed
        /// </summary>
        public static BilledSummary ComputeSupplierBilledSummary(IEnumerable<int> matterIds, Context context, DateRange dates = null)
        {
            // Same loading pattern as the client summary, but with supplier types and an OfType
            // filter to SupplierTransaction.
            IEnumerable<SubLedgerTransaction> transactions = BTSubLedgerTransaction.GetFromMatters(matterIds, context, BTSubLedgerTransaction.SupplierTransactionTypes, dates);
            if (transactions == null) { return new BilledSummary(); }
            return ComputeSupplierBilledSummary(transactions.OfType<SupplierTransaction>());
        }

        public static BilledSummary ComputeSupplierBilledSummary(IEnumerable<SupplierTransaction> transactions)
        {
            // Fee, outlay, interest, radiation, provision and AvailableForProvision are fixed at
            // zero for suppliers. Total sums SupplierPurchase amounts, and Balance sums Balance
            // over the whole sequence.
            BilledSummary result = new BilledSummary();

            result.LegalOutlay = 0;
            result.Outlay = 0;
            result.LegalFee = 0;
            result.Fee = 0;
            result.Taxes = ComputeSupplierTotalTaxes(transactions);
            result.Total = transactions.Where(x => x.TransType == SubLedgerTransactionType.SupplierPurchase).Sum(x => x.TotalTransAmount);

            result.Interest = 0;
            // Payment and Refund negate TotalPayAmount over their two type pairs, and
            // ReceivedPayment adds the two results.
            result.Payment = transactions.Where(x => x.TransType == SubLedgerTransactionType.SupplierPayment || x.TransType == SubLedgerTransactionType.SupplierPurchase).Sum(x => -1 * x.TotalPayAmount);
            result.Refund = transactions.Where(x => x.TransType == SubLedgerTransactionType.SupplierRefund || x.TransType == SubLedgerTransactionType.SupplierCredit).Sum(x => -1 * x.TotalPayAmount);
            result.ReceivedPayment = result.Payment + result.Refund;

            // CreditNote negates the SupplierCredit TotalTransAmount sum, so a total of -40
            // becomes 40.
            result.CreditNote = -1 * transactions.Where(x => x.TransType == SubLedgerTransactionType.SupplierCredit).Sum(x => x.TotalTransAmount);
            result.Radiation = 0;
            result.Provision = 0;
            result.Balance = transactions.Sum(x => x.Balance);

            result.AvailableForProvision = 0;

            return result;
        }

        /// <summary>
        /// Same merge by TaxId as ComputeTotalTaxes, except that Adjustment is not added up.
        /// </summary>
        private static IEnumerable<TaxDetails> ComputeSupplierTotalTaxes(IEnumerable<SupplierTransaction> transactions)
        {
            List<TaxDetails> computedTaxes = new List<TaxDetails>();

            foreach (SupplierTransaction transaction in transactions.Where(x => !x.IsCanceled))
            {
                if (transaction.Taxes != null && transaction.Taxes.Taxes != null)
                {
                    foreach (TaxDetails tax in transaction.Taxes.Taxes)
                    {
                        TaxDetails computedTax = computedTaxes.FirstOrDefault(x => x.TaxId == tax.TaxId);
                        if (computedTax == null)
                        {
                            computedTax = new TaxDetails();
                            computedTax.SetTax(tax.GetTax(transaction.Context));
                            computedTaxes.Add(computedTax);
                        }
                        computedTax.ComputedTax += tax.ComputedTax;
                        computedTax.Amount += tax.Amount;
                    }
                }
            }
            return computedTaxes;
        }

        public static decimal ComputeReceivableBalanceFromDate(IEnumerable<SubLedgerTransaction> transactions, DateRange range, Context context)
        {
            // Sums the Balance of transactions whose TransDate, cut to its date part, passes
            // range.Include with both flags true; undated transactions are skipped. transactions
            // and range must not be null.
            return transactions.Where(x => x.TransDate.HasValue && range.Include(x.TransDate.Value.Date, true, true)).Sum(x => x.Balance);
        }

        #endregion

        #region Received amount

        /// <summary>
        /// Get payment and trust cash transaction on the matters
        /// </summary>
        public static IEnumerable<SubLedgerTransaction> GetClientCashTransaction(IEnumerable<int> matterIds, Context context)
        {
            // Loads cash-mode Payment, TrustAdvance and MultiPayment transactions. A null id list
            // omits the matter criterion.
            SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, SubLedgerTransactionMode.Cash, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[] { SubLedgerTransactionType.Payment, SubLedgerTransactionType.TrustAdvance, SubLedgerTransactionType.MultiPayment }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            if (matterIds != null)
            {
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            }
            transactions.Load(criteria, 0, 0);
            // Canceled rows are removed in memory after loading. Where is lazy, so this filter
            // runs again each time the result is enumerated.
            return transactions.Where(x => !x.IsCanceled);
        }

        public static decimal ComputeReceivedCash(IEnumerable<int> matterIds, Context context)
        {
            IEnumerable<SubLedgerTransaction> transactions = GetClientCashTransaction(matterIds, context);
            // Each transaction adds TotalTransAmount plus TotalPayAmount; for example 0 + 250 and
            // 100 + 0 sum to 350.
            return transactions.Sum(x => x.TotalTransAmount + x.TotalPayAmount);
        }

        #endregion

        #region Payment Distribution

        /// <summary>
        /// Generate payment distribution of provided invoice
        /// </summary>
        public static List<PaymentDistribution> GetPaymentDistribution(ClientTransaction invoice)
        {
            // A null invoice returns an empty list. Otherwise the AppliedDetail rows whose
            // AppliedToId is the invoice id are loaded. Each row that reaches a distribution loop
            // yields one PaymentDistribution, which records the source transaction, the balance
            // before it and its share per component.
            List<PaymentDistribution> paymentDistributions = new List<PaymentDistribution>();
            if (invoice != null)
            {
                AppliedDetailCollection appliedDetails = new AppliedDetailCollection(invoice.Context);
                Criteria criteriaPayments = new Criteria();
                criteriaPayments.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, invoice.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                appliedDetails.Load(criteriaPayments, 0, 0);
                // Details are sorted by their SourceRef transaction using
                // CompareTransactionDateWithPriority, so sources that sort first draw down the
                // buckets first.
                DelegateComparer<SubLedgerTransaction> comparer = new DelegateComparer<SubLedgerTransaction>(BTSubLedgerTransaction.CompareTransactionDateWithPriority);
                // Interest: the whole TotalTransAmount forms one bucket, and each applied amount
                // goes only to AppliedToInterest.
                if (invoice.TransType == SubLedgerTransactionType.Interest)
                {
                    decimal toApply = decimal.Zero;
                    decimal balance = invoice.TotalTransAmount;

                    foreach (var appliedPayment in appliedDetails.OrderBy(x => x.SourceRef, comparer))
                    {
                        decimal payment = appliedPayment.Amount;

                        // For each payment
                        decimal beginBalance = balance;

                        // current balance is positive & payment applied is positive
                        if (payment.AmountIsPositive() && balance.AmountIsPositive())
                        {
                            // Positive case: balance 30 with payments of 20 and then 15. The first
                            // takes 20 and leaves 10, the second takes 10, and the leftover 5 is
                            // not recorded.
                            toApply = Math.Min(payment, balance);
                            balance -= toApply;
                            payment -= toApply;
                        }

                        // Applied balance is negative & yet to be applied is negative
                        else if (payment.AmountIsNegative() && balance.AmountIsNegative()) 
                        {
                            // Math.Max picks the value nearer zero: balance -30 and payment -20
                            // apply -20 and leave -10.
                            toApply = Math.Max(payment, balance);
                            balance -= toApply;
                            payment -= toApply;
                        }
                        else {
                            // When neither branch matches, nothing is applied, but a row with the
                            // current InitialBalance is still added.
                            toApply = 0;
                        }

                        PaymentDistribution paymentDistribution = new PaymentDistribution();
                        paymentDistribution.Payment = appliedPayment.SourceRef;
                        paymentDistribution.InitialBalance = beginBalance;
                        paymentDistribution.AppliedToTax = decimal.Zero;
                        paymentDistribution.AppliedToOutlay = decimal.Zero;
                        paymentDistribution.AppliedToFee = decimal.Zero;
                        paymentDistribution.AppliedToInterest = toApply;
                        paymentDistributions.Add(paymentDistribution);
                    }
                }
                else if (invoice.TransType == SubLedgerTransactionType.Credit)
                {
                    // Credit: the buckets start from MntTotalTax, AllDisburse and AllFees. A
                    // bucket is drawn down only when both the applied amount and the bucket are
                    // negative, filling fee first, then outlay, then tax.
                    decimal taxToApply = invoice.MntTotalTax;
                    decimal outlayToApply = invoice.AllDisburse;
                    decimal feeToApply = invoice.AllFees;
                    decimal toApply = decimal.Zero;
                    decimal outlayDistributed = decimal.Zero;
                    decimal feeDistributed = decimal.Zero;

                    foreach (var appliedPayment in appliedDetails.OrderBy(x => x.SourceRef, comparer))
                    {
                        decimal payment = appliedPayment.Amount;

                        // For each payment
                        decimal beginBalance = taxToApply + outlayToApply + feeToApply;

                        // Applied balance is negative & yet to be applied is negative
                        if (payment.AmountIsNegative() && feeToApply.AmountIsNegative())
                        {
                            // Example: fee -100, outlay -20, tax -15 and applied -110. Fee takes
                            // -100, leaving -10. Outlay takes Max(-10, -20) = -10. Tax gets 0.
                            // InitialBalance records -135.
                            feeDistributed = Math.Max(payment, feeToApply);
                            feeToApply -= feeDistributed;
                            payment -= feeDistributed;
                        }
                        else {
                            feeDistributed = 0;
                        }

                        if (payment.AmountIsNegative() && outlayToApply.AmountIsNegative()) // Applied balance is negative & yet to be applied is negative
                        {
                            outlayDistributed = Math.Max(payment, outlayToApply);
                            outlayToApply -= outlayDistributed;
                            payment -= outlayDistributed;
                        }
                        else
                        {
                            outlayDistributed = 0;
                        }

                        if (payment.AmountIsNegative() && taxToApply.AmountIsNegative())
                        {
                            toApply = Math.Max(payment, taxToApply);
                            taxToApply -= toApply;
                            payment -= toApply;
                        }
                        else
                        {
                            toApply = 0;
                        }

                        PaymentDistribution paymentDistribution = new PaymentDistribution();
                        paymentDistribution.Payment = appliedPayment.SourceRef;
                        paymentDistribution.InitialBalance = beginBalance;
                        paymentDistribution.AppliedToTax = toApply;
                        paymentDistribution.AppliedToOutlay = outlayDistributed;
                        paymentDistribution.AppliedToFee = feeDistributed;
                        paymentDistributions.Add(paymentDistribution);
                    }
                }
                else
                {
                    // Invoices and all other types start from the same three buckets but fill them
                    // in the reverse order, tax first.
                    decimal taxToApply = invoice.MntTotalTax;
                    decimal outlayToApply = invoice.AllDisburse;
                    decimal feeToApply = invoice.AllFees;
                    decimal toApply = decimal.Zero;
                    decimal outlayDistributed = decimal.Zero;
                    decimal feeDistributed = decimal.Zero;

                    // Remove Credit and radiation
                    foreach (AppliedDetail credit in appliedDetails.Where(x => x.SourceRef.TransType == SubLedgerTransactionType.Radiation || x.SourceRef.TransType == SubLedgerTransactionType.Credit).ToList())
                    {
                        appliedDetails.Remove(credit);
                        // Tax1Amount plus Tax2Amount is the tax share that the credit or radiation
                        // takes off.
                        toApply = credit.Tax1Amount + credit.Tax2Amount;
                        outlayDistributed = credit.OutlayAmount;
                        feeDistributed = credit.FeeAmount;

                        taxToApply-=toApply;
                        outlayToApply-=outlayDistributed;
                        feeToApply-=feeDistributed;
                    }

                    foreach (var appliedPayment in appliedDetails.OrderBy(x => x.SourceRef, comparer))
                    {
                        // The applied amount is taken as an absolute value, so a negative amount
                        // also reduces the positive buckets.
                        decimal payment = Math.Abs(appliedPayment.Amount);

                        // For each payment
                        decimal beginBalance = taxToApply + outlayToApply + feeToApply;

                        // current balance is positive & payment applied is positive
                        if (payment.AmountIsPositive() && taxToApply.AmountIsPositive())
                        {
                            // Example: tax 15, outlay 20, fee 100 and a payment of 50 give tax 15,
                            // outlay 20 and fee 15. A second payment of 100 then sees
                            // InitialBalance 85, puts 85 on fee, and leaves 15 unrecorded.
                            toApply = Math.Min(payment, taxToApply);
                            taxToApply -= toApply;
                            payment -= toApply;
                        }
                        else
                        {
                            toApply = 0;
                        }

                        if (payment.AmountIsPositive() && outlayToApply.AmountIsPositive())
                        {
                            outlayDistributed = Math.Min(payment, outlayToApply);
                            outlayToApply -= outlayDistributed;
                            payment -= outlayDistributed;
                        }
                        else
                        {
                            outlayDistributed = 0;
                        }

                        if (payment.AmountIsPositive() && feeToApply.AmountIsPositive())
                        {
                            feeDistributed = Math.Min(payment, feeToApply);
                            feeToApply -= feeDistributed; 
                            payment -= feeDistributed;
                        }
                        else
                        {
                            feeDistributed = 0;
                        }

                        PaymentDistribution paymentDistribution = new PaymentDistribution();
                        paymentDistribution.Payment = appliedPayment.SourceRef;
                        paymentDistribution.InitialBalance = beginBalance;
                        paymentDistribution.AppliedToTax = toApply;
                        paymentDistribution.AppliedToOutlay = outlayDistributed;
                        paymentDistribution.AppliedToFee = feeDistributed;
                        paymentDistributions.Add(paymentDistribution);
                    }
                }
            }
            // Rows come in the sorted order of the applied details, after any credits and
            // radiations were removed.
            return paymentDistributions;
        }
        #endregion

    }
}
