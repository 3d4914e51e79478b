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
    /// billed summary of a matter, the balance of a general ledger entry, the kinds of the
    /// sub-ledger transactions and what their search index entry shows.
    /// </summary>
    public class LedgerRuleTests
    {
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

            decimal receivable = BTFinancial.ComputeReceivable(new SubLedgerTransaction[] { invoice, cancelled, advance });

            Assert.Equal(100m, receivable);
            // An invoice dated after the day asked for is not owed yet that day.
            Assert.False(BTFinancial.IsImpactingReceivable(invoice, new DateTime(2024, 4, 30)));
            Assert.True(BTFinancial.IsImpactingReceivable(invoice, new DateTime(2024, 5, 1)));
        }

        [Fact]
        public void GeneralLedgerEntryBalancesOnlyWhenItsDebitsEqualItsCredits()
        {
            Context context = new Context();
            GLAccount bank = new GLAccount(context) { Id = 11, Number = "1010", Category = GLAccountCategory.Asset };
            GLAccount revenue = new GLAccount(context) { Id = 12, Number = "4010", Category = GLAccountCategory.Revenue };
            GLTransaction entry = new GLTransaction(context) { TransDate = new DateTime(2024, 6, 1), TransType = GLTransactionType.GL_Journal };

            entry.ApplyAmount(bank, 100m, GLBalanceKind.Debit);
            entry.ApplyAmount(revenue, 60m, GLBalanceKind.Credit);

            ValidationResult unbalanced = new ValidationResult();
            entry.ValidatePostings(unbalanced);
            Assert.True(unbalanced.HasError);

            // A second credit to the same account goes to its posting of the entry.
            GLPosting credit = entry.ApplyAmount(revenue, 40m, GLBalanceKind.Credit);
            Assert.Equal(2, entry.Postings.Count(x => !x.IsDeleted));
            Assert.Equal(100m, credit.Credit);
            Assert.Equal(100m, entry.TotalDebit);
            Assert.Equal(100m, entry.TotalCredit);

            ValidationResult balanced = new ValidationResult();
            entry.ValidatePostings(balanced);
            Assert.False(balanced.HasError);

            // On the normal side of each account the two postings read as positive amounts.
            GLPosting debit = entry.Postings.Single(x => x.AccountId == bank.Id);
            Assert.Equal(100m, BTGL.GetNormalizedAmount(bank, debit.Debit, debit.Credit));
            Assert.Equal(100m, BTGL.GetNormalizedAmount(revenue, credit.Debit, credit.Credit));
        }

        [Fact]
        public void ApplyingAnAmountOnTheOtherSideNetsThePosting()
        {
            Context context = new Context();
            GLAccount bank = new GLAccount(context) { Id = 21, Number = "1020", Category = GLAccountCategory.Asset };
            GLTransaction entry = new GLTransaction(context) { TransDate = new DateTime(2024, 6, 2) };

            GLPosting posting = entry.ApplyAmount(bank, 100m, GLBalanceKind.Debit);
            entry.ApplyAmount(bank, 130m, GLBalanceKind.Credit);

            Assert.Equal(0m, posting.Debit);
            Assert.Equal(30m, posting.Credit);
            // Without merging, the same account gets a posting of its own.
            entry.ApplyAmount(bank, 5m, GLBalanceKind.Debit, merge: false);
            Assert.Equal(2, entry.Postings.Count(x => !x.IsDeleted));
        }

        [Theory]
        [InlineData(SubLedgerTransactionType.Invoice, 1000, 0, 1000, null, null, null, null)]
        [InlineData(SubLedgerTransactionType.Payment, 0, 400, null, 400, null, null, null)]
        [InlineData(SubLedgerTransactionType.Provision, 250, 0, null, null, 250, null, null)]
        [InlineData(SubLedgerTransactionType.TrustAdvance, 300, 0, null, null, null, 300, 300)]
        [InlineData(SubLedgerTransactionType.TrustWithdraw, 0, 120, null, null, null, null, -120)]
        public void SearchIndexEntryPutsTheAmountInTheColumnOfItsKind(SubLedgerTransactionType type, double transAmount, double payAmount,
            double? billing, double? cashing, double? provision, double? deposit, double? trustBalance)
        {
            Context context = new Context();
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
            Assert.Equal(BTSubLedgerTransaction.IsTrustTransaction(type), !entry.Balance.HasValue);
        }
    }
}
