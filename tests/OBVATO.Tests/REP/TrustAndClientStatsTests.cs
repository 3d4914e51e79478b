using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.REP
{
    /// <summary>
    /// The trust journal and the client statistics per matter (part 043) on a matter with a time
    /// entry, its invoice and a trust deposit, made as the program makes them.
    /// </summary>
    public class TrustAndClientStatsTests : IClassFixture<DatabaseFixture>, IDisposable
    {
        private readonly Context m_context;
        private readonly ReportExport m_export;

        public TrustAndClientStatsTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage };
            m_export = new ReportExport(m_context);
        }

        public void Dispose()
        {
            m_export.Dispose();
        }

        private void SaveTrustAccount(string number, TrustAccountType type, int linkedId = 0)
        {
            GLAccountModel account = new GLAccountModel(new GLAccount(m_context)) { Category = GLAccountCategory.Trust, Number = number, TrustAccountType = type };
            account.Name.Value = "Fidéicommis " + number;
            if (linkedId > 0)
                account.TrustAccountLinkedGLAccount = linkedId;
            Assert.Equal(Status.Success, account.Save());
        }

        [Fact]
        public void ADepositAndAnInvoicedFeeShowInTheTrustJournalAndTheClientStats()
        {
            PhysicalActor lawyer = new PhysicalActor(m_context) { FirstName = "Luc", LastName = "Gagnon" };
            Assert.Equal(Status.Success, lawyer.Save());
            UserLogin login = new UserLogin(m_context) { UserCode = "LG", UserName = "lgagnon", Password = "s3cret-pass", IsEnabled = true, ActorId = lawyer.Id };
            Assert.Equal(Status.Success, login.Save());
            m_context.CurrentLoginId = login.Id;
            m_context.SetCurrentProfileIds();
            Assert.Equal(Status.Success, new InfoBureau(m_context) { ActorId = lawyer.Id, Identifiant = "MTL" }.Save());
            SaveTrustAccount("1055", TrustAccountType.Asset);
            SaveTrustAccount("2050", TrustAccountType.Liability, BTGL.GetAccount("1055", m_context).Id);

            MoralActor company = new MoralActor(m_context) { Name = "Bouchard inc." };
            Assert.Equal(Status.Success, company.Save());
            Matter matter = BTMatter.CreateMatter(MatterTypeSystemIds.Civil, m_context);
            matter.Number = "2024-0300";
            matter.Description = "Bail";
            matter.Start = new DateTime(2024, 1, 10);
            matter.Intervenors.Add(new Intervenor(m_context) { Actor = company,
                RoleId = BTClassification.GetClassification(m_context, ClassificationSystemIds.IntervenorRole, IntervenorRoleSystemIds.Client).Id });
            Assert.Equal(Status.Success, matter.Save());
            ActivityDefinition drafting = new ActivityDefinition(m_context) { Code = "REDAC", IsFacturable = true, IsActive = true };
            Assert.Equal(Status.Success, drafting.Save());
            Activity fee = new Activity(m_context) { Matter = matter, Definition = drafting, Description = "Rédaction", StartTime = new DateTime(2024, 3, 4, 9, 0, 0) };
            fee.TimeEntries.Add(new ActivityTime(m_context) { ActorId = lawyer.Id, ElapsedTime = 1.5m, FeeRate = 200m, OccurredOn = new DateTime(2024, 3, 4) });
            Assert.Equal(Status.Success, fee.Save());
            ClientTransaction invoice = BTSubLedgerTransaction.CreateInvoiceFromActivities(m_context, matter, new[] { Singleton<ActivityCreator>.Instance.Create(fee.Id, m_context) },
                new DateTime(2024, 3, 31), null, null, false, false);
            Assert.Equal(Status.Success, m_context.Storage.Transaction(() => invoice.Save(), true));

            // The deposit as the finance menu opens it: the matter's client, the firm's trust account.
            TrustTransaction deposit = new TrustTransaction(m_context) { TransType = SubLedgerTransactionType.TrustAdvance, MatterRef = matter, ActorRef = company };
            deposit.Tracker.Clear();
            TrustDepositModel depositModel = new TrustDepositModel(deposit) { PaymentDate = new DateTime(2024, 3, 5), Amount = 500m };
            Assert.Equal(Status.Success, depositModel.Save());

            DateRange dates = new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31));
            TrustJournalReport journal = new TrustJournalReport(m_context) { Dates = dates };
            RpTrustJournal entry = Assert.Single((List<RpTrustJournal>)journal.FetchData());
            Assert.Equal(new object[] { deposit.Id, "1055", 500m }, new object[] { entry.TransactionTransId, entry.TransactionAccountNumber, entry.Debit });
            Assert.Contains("1055|Fidéicommis|1055|False|False|500", m_export.Pdf(journal));

            ClientStatsPerMatterReport stats = new ClientStatsPerMatterReport(m_context) { Dates = dates };
            RpClientStatsPerClient client = Assert.Single((List<RpClientStatsPerClient>)stats.FetchData());
            Assert.Equal("Bouchard inc.", client.ClientName);
            RpClientStatsPerMatter row = Assert.Single(client.Matters);
            Assert.Equal(new object[] { "2024-0300", "MTL", 300m }, new object[] { row.MatterNumber, row.InfoBureauIdentifiant, row.Honoraires });
            Assert.Contains("2024-0300|Bail|01/10/2024|MTL|300", m_export.Pdf(stats));
        }
    }
}
