/*
 * Checks that a journal entry turned into a stored template can fill a new entry, and that a
 * template's periodicity survives a save and sets its next date. The entry itself is never saved:
 * GenerateTemplate copies it into a template model, and Save writes a financial template. The
 * creator then reloads that template by id, as a screen would, before
 * ImportTransactionFromTemplate or ComputeNextTime is called.
 */
using System;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The recurring entries of the general ledger: an entry kept as a template (as the entry
    /// screen's "generate a template" does) and a new entry made from the stored template, on a
    /// fresh database whose schemas the program creates.
    /// </summary>
    public class GLTransactionTemplateTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public GLTransactionTemplateTests(DatabaseFixture db)
        {
            m_db = db;
        }

        /// <summary>
        /// Each test gets its own context on the class fixture's shared database; Initialize(null,
        /// true) must succeed before any model can save.
        /// </summary>
        private Context CreateContext()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            return new Context { Storage = storage };
        }

        [Fact]
        public void ANewEntryFromAStoredTemplateTakesItsDateAndItsPostings()
        {
            Context context = CreateContext();
            GLTransaction entry = new GLTransaction(context)
            {
                TransType = GLTransactionType.GL_Journal,
                TransDate = new DateTime(2024, 5, 31),
                Description = "Amortissement mensuel",
            };
            // The two postings balance, a debit of 250 against a credit of 250, on account ids 11
            // and 12, which are used directly by id.
            entry.Postings.Add(new GLPosting(context) { AccountId = 11, Debit = 250m });
            entry.Postings.Add(new GLPosting(context) { AccountId = 12, Credit = 250m });

            GLTransactionTemplateModel template = GLTransactionTemplateModel.GenerateTemplate(entry, "Amortissement", context);
            Assert.Equal(Status.Success, template.Save());
            // A non-zero id is what the reload below depends on.
            Assert.NotEqual(0, template.Id);

            // The entry screen picks the stored template and fills its new entry from it.
            FinancialTemplate stored = Singleton<FinancialTemplateCreator>.Instance.Create(template.Id, context);
            Assert.NotNull(stored);
            Assert.Equal(FinancialTemplateType.Auto_Transaction, stored.Type);
            // The import writes onto a blank journal entry, so every date, posting and template id
            // seen afterwards came from the stored template.
            TransactionModel newEntry = new GLTransactionTemplateModel(stored)
                .ImportTransactionFromTemplate(new TransactionModel(new GLTransaction(context) { TransType = GLTransactionType.GL_Journal }));

            Assert.Equal(new DateTime(2024, 5, 31), newEntry.Date);
            Assert.Equal(template.Id, newEntry.TemplateId);
            // Postings are sorted by account id so the checks do not depend on the order the
            // import produced.
            GLPosting[] postings = newEntry.GetTransaction().Postings.OrderBy(x => x.AccountId).ToArray();
            Assert.Equal(2, postings.Length);
            Assert.Equal(11, postings[0].AccountId);
            Assert.Equal(250m, postings[0].Debit);
            Assert.Equal(12, postings[1].AccountId);
            Assert.Equal(250m, postings[1].Credit);
        }

        [Fact]
        public void AStoredMonthlyTemplateKeepsItsRhythmAndGivesItsNextDate()
        {
            Context context = CreateContext();
            GLTransaction entry = new GLTransaction(context) { TransType = GLTransactionType.GL_Journal, TransDate = new DateTime(2024, 1, 15), Description = "Loyer trimestriel" };
            entry.Postings.Add(new GLPosting(context) { AccountId = 21, Debit = 900m });
            entry.Postings.Add(new GLPosting(context) { AccountId = 22, Credit = 900m });

            // The template screen: a new template starts daily; the user picks every third month.
            GLTransactionTemplateModel template = GLTransactionTemplateModel.GenerateTemplate(entry, "Loyer", context);
            // A generated template starts as Daily, so the Monthly choice and the count of 3 set
            // below are what the reload must show.
            Assert.Equal(PeriodictyType.Daily, template.PeriodicityType);
            template.PeriodicityType = PeriodictyType.Monthly;
            template.Frequencies = 3;
            Assert.Equal(Status.Success, template.Save());

            GLTransactionTemplateModel stored = new GLTransactionTemplateModel(Singleton<FinancialTemplateCreator>.Instance.Create(template.Id, context));
            Assert.Equal(PeriodictyType.Monthly, stored.PeriodicityType);
            Assert.Equal(3, stored.Frequencies);
            // The starting date comes from the entry's transaction date.
            Assert.Equal(new DateTime(2024, 1, 15), stored.StartingDate);
            // Monthly with a frequency of 3 adds three months to the starting date: the 15th of
            // the first month gives the 15th of the fourth.
            Assert.Equal(new DateTime(2024, 4, 15), stored.ComputeNextTime());
        }
    }
}
