/*
 * Saves time entries, outlays and a general ledger entry through a storage on a fresh firm
 * database and reads them back through the singleton creators. Each test gets its own initialized
 * context on the fixture's database and its own saved matter and activity definition. Saving an
 * activity is expected to also write its search index entry, which the tests read and check for
 * amounts, matter number, code and hours. The last test checks that a journal entry is refused
 * until its debits equal its credits.
 */
using System;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Ledger
{
    /// <summary>
    /// Time entries and ledger transactions saved through the context's storage and read back,
    /// on a fresh database whose schemas the program creates.
    /// </summary>
    public class LedgerStorageTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public LedgerStorageTests(DatabaseFixture db)
        {
            m_db = db;
        }

        private Context CreateContext()
        {
            // Each call opens a new storage on the same fixture database and the test asserts its
            // initialization before the context is used.
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            return new Context { Storage = storage };
        }

        private static Matter SaveMatter(Context context, string number)
        {
            Matter matter = new Matter(context) { Number = number, Description = "Dossier " + number };
            Assert.Equal(Status.Success, matter.Save());
            return matter;
        }

        private static ActivityDefinition SaveDefinition(Context context, string code, bool isOutlay)
        {
            ActivityDefinition definition = new ActivityDefinition(context) { Code = code, IsFacturable = true, IsOutlay = isOutlay, IsActive = true };
            Assert.Equal(Status.Success, definition.Save());
            return definition;
        }

        [Fact]
        public void TimeEntryOfAMatterIsReadBackWithItsAmountAndIndexed()
        {
            Context context = CreateContext();
            Matter matter = SaveMatter(context, "2024-0101");
            ActivityDefinition definition = SaveDefinition(context, "REDAC", false);
            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon" };
            Assert.Equal(Status.Success, lawyer.Save());

            Activity activity = new Activity(context)
            {
                Matter = matter,
                Definition = definition,
                Description = "Rédaction de la requête",
                StartTime = new DateTime(2024, 3, 4, 9, 0, 0),
                EndTime = new DateTime(2024, 3, 4, 11, 0, 0),
            };
            // One time entry of 1.5 hours at a rate of 200; the amounts read back must be 1.5 ×
            // 200 = 300.
            activity.TimeEntries.Add(new ActivityTime(context) { ActorId = lawyer.Id, ElapsedTime = 1.5m, FeeRate = 200m });
            Assert.Equal(Status.Success, activity.Save());
            Assert.NotEqual(0, activity.Id);

            Activity read = Singleton<ActivityCreator>.Instance.Create(activity.Id, context);
            Assert.NotNull(read);
            Assert.Equal("Rédaction de la requête", read.Description);
            Assert.Equal(matter.Id, read.MatterId);
            Assert.Equal(definition.Id, read.DefinitionId);
            ActivityTime entry = Assert.Single(read.TimeEntries);
            Assert.Equal(1.5m, entry.ElapsedTime);
            Assert.Equal(300m, read.ComputedAmount);
            Assert.Equal(300m, read.InvoicableAmount);

            // The save keeps the search index entry in line: its fee amount, matter and hours.
            IndexedActivity indexed = Singleton<IndexedActivityCreator>.Instance.Create(activity.Id, context);
            Assert.NotNull(indexed);
            // Fees fill the fee column and leave the outlay column empty, because the definition
            // is not an outlay.
            Assert.Equal(300m, indexed.Honoraires);
            Assert.Null(indexed.Debours);
            Assert.Equal("2024-0101", indexed.MatterNumber);
            Assert.Equal("REDAC", indexed.DefinitionCode);
            // Planned time is the span from 9:00 to 11:00, 2 hours, while real time is the 1.5
            // hours entered.
            Assert.Equal(2m, indexed.PlanifiedTime);
            Assert.Equal(1.5m, indexed.RealTime);
        }

        [Fact]
        public void OutlayIsWorthItsQuantityAtItsUnitPrice()
        {
            Context context = CreateContext();
            Matter matter = SaveMatter(context, "2024-0102");
            ActivityDefinition definition = SaveDefinition(context, "PHOTO", true);

            Activity outlay = new Activity(context)
            {
                Matter = matter,
                Definition = definition,
                Description = "Photocopies",
                StartTime = new DateTime(2024, 3, 5, 14, 0, 0),
                Quantity = 120m,
                UnitPrice = 0.25m,
            };
            Assert.Equal(Status.Success, outlay.Save());

            Activity read = Singleton<ActivityCreator>.Instance.Create(outlay.Id, context);
            // The outlay has no time entry, so its amount is 120 × 0.25 = 30, and it lands in the
            // outlay column with no fee amount.
            Assert.Equal(30m, read.ComputedAmount);
            IndexedActivity indexed = Singleton<IndexedActivityCreator>.Instance.Create(outlay.Id, context);
            Assert.Equal(30m, indexed.Debours);
            Assert.Null(indexed.Honoraires);
        }

        [Fact]
        public void UnbalancedGeneralLedgerEntryIsNotSaved()
        {
            Context context = CreateContext();
            GLAccount bank = new GLAccount(context) { Number = "1010", Category = GLAccountCategory.Asset };
            bank.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(ListTypeNames.GLAccountName, new System.Collections.Generic.Dictionary<string, string> { { "fr", "Banque" }, { "en", "Bank" } }, context);
            Assert.Equal(Status.Success, bank.Save());
            GLAccount revenue = new GLAccount(context) { Number = "4010", Category = GLAccountCategory.Revenue };
            revenue.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(ListTypeNames.GLAccountName, new System.Collections.Generic.Dictionary<string, string> { { "fr", "Honoraires" }, { "en", "Fees" } }, context);
            Assert.Equal(Status.Success, revenue.Save());

            GLTransaction entry = new GLTransaction(context)
            {
                TransType = GLTransactionType.GL_Journal,
                TransDate = DateTime.Today,
                Description = "Honoraires encaissés",
                UseCurrentNumber = true,
                Number = "J-1",
            };
            // The entry starts unbalanced, 500 in debits against 450 in credits, so the first save
            // must fail.
            entry.ApplyAmount(bank, 500m, GLBalanceKind.Debit);
            entry.ApplyAmount(revenue, 450m, GLBalanceKind.Credit);
            Assert.NotEqual(Status.Success, entry.Save());

            // A second credit of 50 to the same account brings credits to 500, and the save then
            // succeeds.
            entry.ApplyAmount(revenue, 50m, GLBalanceKind.Credit);
            Assert.Equal(Status.Success, entry.Save());

            GLTransaction read = Singleton<GLTransactionCreator>.Instance.Create(entry.Id, context);
            // Two postings come back although revenue was credited twice, so amounts applied to
            // the same account are combined into one posting.
            Assert.Equal(2, read.Postings.Count);
            Assert.Equal(500m, read.TotalDebit);
            Assert.Equal(500m, read.TotalCredit);
            // A range with no start and ending today covers the entry dated today, so the bank
            // shows the 500 debit.
            Assert.Equal(500m, bank.GetBalance(new OBVATO.Utilities.Helpers.DateRange(null, DateTime.Today), GLBalanceKind.Debit));
        }
    }
}
