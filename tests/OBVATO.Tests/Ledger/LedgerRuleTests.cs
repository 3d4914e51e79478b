/*
 * Checks ledger rules on client transactions built in memory with an empty context and no storage.
 * Two helpers build invoices and payments with their amounts and open balances filled in the way
 * the tests need. The facts compute a billed summary and a receivable from lists of these
 * transactions and test which transactions count toward the receivable on a given day. The theory
 * checks which column of a search index entry each transaction kind fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using Xunit;

namespace OBVATO.Tests.Ledger
{
    /// <summary>
    /// The rules the ledger code applies to transactions kept in memory (no database): the
    /// billed summary of a matter, the kinds of the
    /// sub-ledger transactions and what their search index entry shows.
    /// </summary>
    public class LedgerRuleTests
    {
        /// <summary>
        /// An invoice is created with its total and its open balance both equal to fee plus outlay,
        /// so it counts as entirely unpaid.
        /// </summary>
        private static ClientTransaction Invoice(Context context, decimal fee, decimal outlay, DateTime date)
        {
            return new ClientTransaction(context)
            {
                TransType = SubLedgerTransactionType.Invoice,
                TransDate = date,
                MntFee = fee,
                MntOutlay = outlay,
                TotalTransAmount = fee + outlay,
                Balance = fee + outlay,
            };
        }

        private static ClientTransaction Payment(Context context, decimal amount, DateTime date)
        {
            // A payment carries its amount as a negative pay amount and leaves a negative balance.
            return new ClientTransaction(context)
            {
                TransType = SubLedgerTransactionType.Payment,
                TransDate = date,
                TotalPayAmount = -amount,
                Balance = -amount,
            };
        }

        [Fact]
        public void BilledSummaryAddsTheInvoicesAndSpendsThePaymentsOnTheOldestInvoiceFirst()
        {
            Context context = new Context();
            List<ClientTransaction> transactions = new List<ClientTransaction>
            {
                Invoice(context, 800m, 200m, new DateTime(2024, 1, 10)),
                Invoice(context, 500m, 0m, new DateTime(2024, 2, 10)),
                Payment(context, 1200m, new DateTime(2024, 3, 1)),
            };

            // Totals: fees 800 + 500 = 1300, outlay 200, billed 1500, and the single payment of
            // 1200 is reported as a positive amount even though the payment carries it as
            // negative.
            BilledSummary summary = BTFinancial.ComputeClientBilledSummary(transactions);

            Assert.Equal(1300m, summary.Fee);
            Assert.Equal(200m, summary.Outlay);
            Assert.Equal(1500m, summary.Total);
            Assert.Equal(1200m, summary.Payment);
            Assert.Equal(1200m, summary.ReceivedPayment);
            // What the client still owes: 1500 billed less 1200 paid.
            Assert.Equal(300m, summary.Balance);
            // The payment settles the first invoice (1000) and 200 of the second: 300 remain open.
            Assert.Equal(300m, summary.AvailableForProvision);
        }

        [Fact]
        public void CancelledAndTrustTransactionsDoNotMakeTheReceivable()
        {
            Context context = new Context();
            ClientTransaction invoice = Invoice(context, 100m, 0m, new DateTime(2024, 5, 1));
            ClientTransaction cancelled = Invoice(context, 250m, 0m, new DateTime(2024, 5, 2));
            cancelled.IsCanceled = true;
            ClientTransaction advance = new ClientTransaction(context) { TransType = SubLedgerTransactionType.TrustAdvance, TotalTransAmount = 75m, Balance = 75m };

            // Only the live invoice counts: adding the cancelled invoice and the trust advance
            // would give 100 + 250 + 75 = 425 instead of 100.
            decimal receivable = BTFinancial.ComputeReceivable(new SubLedgerTransaction[] { invoice, cancelled, advance });

            Assert.Equal(100m, receivable);
            // An invoice dated after the day asked for is not owed yet that day.
            Assert.False(BTFinancial.IsImpactingReceivable(invoice, new DateTime(2024, 4, 30)));
            // The invoice counts on its own date, so the day of the transaction is included.
            Assert.True(BTFinancial.IsImpactingReceivable(invoice, new DateTime(2024, 5, 1)));
        }

        /// <summary>
        /// Amounts are passed as double because attribute arguments cannot be decimal constants;
        /// the test converts them to decimal before use.
        /// </summary>
        [Theory]
        [InlineData(SubLedgerTransactionType.Invoice, 1000d, 0d, 1000d, null, null, null, null)]
        [InlineData(SubLedgerTransactionType.Payment, 0d, 400d, null, 400d, null, null, null)]
        [InlineData(SubLedgerTransactionType.Provision, 250d, 0d, null, null, 250d, null, null)]
        [InlineData(SubLedgerTransactionType.TrustAdvance, 300d, 0d, null, null, null, 300d, 300d)]
        [InlineData(SubLedgerTransactionType.TrustWithdraw, 0d, 120d, null, null, null, null, -120d)]
        public void SearchIndexEntryPutsTheAmountInTheColumnOfItsKind(SubLedgerTransactionType type, double transAmount, double payAmount,
            double? billing, double? cashing, double? provision, double? deposit, double? trustBalance)
        {
            Context context = new Context();
            // Only the kind and the two totals are set, so each expected column comes from the
            // kind alone: a withdrawal of 120 shows as a trust balance of -120, and an advance of
            // 300 shows as both deposit and trust balance.
            SubLedgerTransaction transaction = new ClientTransaction(context)
            {
                TransType = type,
                TotalTransAmount = (decimal)transAmount,
                TotalPayAmount = (decimal)payAmount,
            };

            IndexedSubLedgerTransaction entry = new IndexedSubLedgerTransaction(context);
            entry.SetAmounts(transaction);

            Assert.Equal((decimal?)billing, entry.Billing);
            Assert.Equal((decimal?)cashing, entry.Cashing);
            Assert.Equal((decimal?)provision, entry.Provision);
            Assert.Equal((decimal?)deposit, entry.ThrustDeposit);
            Assert.Equal((decimal?)trustBalance, entry.ThrustBalance);
            // Trust kinds leave the ordinary balance empty, and every other kind sets it.
            Assert.Equal(BTSubLedgerTransaction.IsTrustTransaction(type), !entry.Balance.HasValue);
        }
    }
}
