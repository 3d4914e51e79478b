using System;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The rows of the opening balance screens of the sub-ledger (receivables, payables): one
    /// transaction a matter, dated before the ledger start.
    /// </summary>
    public class OpeningBalanceTests
    {
        [Fact]
        public void AnOpeningBalanceMustPrecedeTheLedgerStartAndARowLeftAtZeroIsLeftOut()
        {
            Context context = new Context();
            DateTime ledgerStart = new DateTime(2024, 1, 1);
            ClientTransaction transaction = new ClientTransaction(context)
            {
                TransType = SubLedgerTransactionType.FakeInvoice,
                TransDate = ledgerStart.AddDays(-1),
            };
            SubLedgerOpeningItemModel row = new SubLedgerOpeningItemModel(transaction, ledgerStart);

            // A new row still at zero is not saved, so it is not checked either.
            Assert.True(row.IsEmpty);
            Assert.True(row.IsValid());

            row.Amount = 1500m;
            Assert.False(row.IsEmpty);
            // What the client owes at the start stays open for the payments to come.
            Assert.Equal(1500m, transaction.Balance);
            Assert.True(row.IsValid());

            row.TransDate = ledgerStart;
            Assert.False(row.IsValid());
            Assert.Contains(ModelStrings.ErrBeforeLedgerStartupDate, row.GetErrorMsg());
        }
    }
}
