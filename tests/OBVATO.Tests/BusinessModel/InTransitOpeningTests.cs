using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The opening list of a bank account's outstanding cheques and deposits (the ledger opening's
    /// "in transit" screen, InTransitOpeningModel), on a fresh firm database.
    /// </summary>
    public class InTransitOpeningTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public InTransitOpeningTests(DatabaseFixture db)
        {
            m_db = db;
        }

        private static GLAccount SaveAccount(Context context, string number, GLAccountCategory category, string name)
        {
            GLAccount account = new GLAccount(context) { Number = number, Category = category };
            account.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(ListTypeNames.GLAccountName, new Dictionary<string, string> { { "fr", name }, { "en", name } }, context);
            Assert.Equal(Status.Success, account.Save());
            return account;
        }

        [Fact]
        public void AnOutstandingChequeEnteredAtTheOpeningIsListedAgainForItsBankAlone()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };
            GLAccount bank = SaveAccount(context, "1020", GLAccountCategory.Asset, "Banque");
            GLAccount otherBank = SaveAccount(context, "1030", GLAccountCategory.Asset, "Banque 2");
            GLAccount revenue = SaveAccount(context, "4020", GLAccountCategory.Revenue, "Honoraires");

            // An ordinary entry on the bank is not an opening item.
            GLTransaction entry = new GLTransaction(context) { TransType = GLTransactionType.GL_Journal, TransDate = DateTime.Today, UseCurrentNumber = true, Number = "J-7" };
            entry.ApplyAmount(bank, 80m, GLBalanceKind.Debit);
            entry.ApplyAmount(revenue, 80m, GLBalanceKind.Credit);
            Assert.Equal(Status.Success, entry.Save());

            InTransitOpeningModel model = new InTransitOpeningModel(context) { SelectedBank = bank.Id };
            Assert.True(model.AllowEdit);
            Assert.Empty(model.Transactions);

            // The row the screen's add command makes: an opening entry dated the day before the
            // ledger start, with one posting on the bank kept out of its balance.
            GLTransaction opening = new GLTransaction(context) { TransType = GLTransactionType.OpeningInTransit, TransDate = model.OpeningDate.AddDays(-1) };
            opening.Postings.Add(new GLPosting(context) { AccountId = bank.Id, TransactionRef = opening, IsFakePosting = true });
            model.Transactions.Add(new InTransitOpeningItemModel(opening) { Reference = "1042", Description = "Chèque au fournisseur", AmountCredit = 250m });
            Assert.NotEqual(Status.Error, model.Save());

            InTransitOpeningModel reread = new InTransitOpeningModel(context) { SelectedBank = bank.Id };
            InTransitOpeningItemModel row = Assert.Single(reread.Transactions);
            Assert.Equal("1042", row.Reference);
            Assert.Equal(250m, row.AmountCredit);
            Assert.Equal(0m, row.AmountDebit);
            Assert.Empty(new InTransitOpeningModel(context) { SelectedBank = otherBank.Id }.Transactions);

            // Kept out of the balance, as the posting's flag says.
            Assert.Equal(80m, bank.GetBalance(new OBVATO.Utilities.Helpers.DateRange(null, DateTime.Today), GLBalanceKind.Debit));
        }
    }
}
