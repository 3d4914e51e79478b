using System;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// A deposit or return of a client's asset (ClientAssetTransactionModel), checked before it is saved.
    /// </summary>
    public class ClientAssetTransactionTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ClientAssetTransactionTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ATransactionFromANamedGiverStillNeedsItsRecipient()
        {
            Context context = NewFirm.Open(m_db);
            ClientAssetTransactionModel transaction = new ClientAssetTransactionModel(new ClientAssetTransaction(context) { Date = DateTime.Today, FromName = "Jean Roy" });

            Assert.False(transaction.IsValid());
            Assert.Contains(ModelStrings.LedgerClientAssetTransactionToActor, transaction.GetErrorMsg());
        }
    }
}
