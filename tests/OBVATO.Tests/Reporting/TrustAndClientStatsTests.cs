/*
 * Creates a trust asset account and a linked trust liability account, then records a client's
 * trust deposit on the invoiced matter through the deposit screen's model. It then checks the
 * trust journal and the per-client statistics built from the shared firm fixture's matters, along
 * with the PDF text of both reports.
 */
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
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.Reporting
{
    /// <summary>
    /// The trust journal and the client statistics per matter (OBVATO.Reporting) on the firm's two matters,
    /// one invoiced, with a trust deposit made through its screen's model (TrustDepositModel).
    /// </summary>
    public class TrustAndClientStatsTests : IClassFixture<FirmReportTests.Firm>
    {
        private readonly FirmReportTests.Firm m_firm;
        private readonly Context m_context;

        public TrustAndClientStatsTests(FirmReportTests.Firm firm)
        {
            m_firm = firm;
            m_context = firm.Context;
        }

        /// <summary>
        /// Saves a trust ledger account named after its number; linkedId applies only when
        /// positive, so the default 0 leaves the account unlinked.
        /// </summary>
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
            SaveTrustAccount("1055", TrustAccountType.Asset);
            // The liability account links to the asset account by Id, so the asset account must be
            // saved first for GetAccount to find it.
            SaveTrustAccount("2050", TrustAccountType.Liability, BTGL.GetAccount("1055", m_context).Id);
            // The deposit as the finance menu opens it: the matter's client; the firm's trust account.
            TrustTransaction deposit = new TrustTransaction(m_context) { TransType = SubLedgerTransactionType.TrustAdvance, MatterRef = m_firm.Billed,
                ActorRef = BTMatter.GetIntervenorFromMatterBySystemId(m_firm.Billed, IntervenorRoleSystemIds.ClientsRoleIds).First().Actor };
            deposit.Tracker.Clear();
            Assert.Equal(Status.Success, new TrustDepositModel(deposit) { PaymentDate = new DateTime(2024, 3, 5), Amount = 500m }.Save());

            DateRange year = new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 12, 31));
            TrustJournalReport journal = new TrustJournalReport(m_context) { Dates = year };
            // The 500 deposit gives exactly one journal entry for the year, a debit on account
            // 1055 tied to the deposit's Id.
            RpTrustJournal entry = Assert.Single((List<RpTrustJournal>)journal.FetchData());
            Assert.Equal(new object[] { deposit.Id, "1055", 500m }, new object[] { entry.TransactionTransId, entry.TransactionAccountNumber, entry.Debit });
            Assert.Contains("1055|Fidéicommis|1055|False|False|500", ReportExport.Pdf(m_firm, journal));

            // One row a client, with its matter and the fees invoiced.
            ClientStatsPerMatterReport stats = new ClientStatsPerMatterReport(m_context) { Dates = year };
            // Each client must show exactly one matter, and ToDictionary would throw on two rows
            // with the same client name. Both of the fixture's matters appear, though only one was
            // invoiced.
            var matters = ((List<RpClientStatsPerClient>)stats.FetchData()).ToDictionary(x => x.ClientName, x => Assert.Single(x.Matters));
            Assert.Equal(new[] { "Roy, Client", "Tremblay, Client" }, matters.Keys.OrderBy(x => x));
            RpClientStatsPerMatter billed = matters["Tremblay, Client"];
            Assert.Equal(new object[] { "2024-0201", "MTL", 300m }, new object[] { billed.MatterNumber, billed.InfoBureauIdentifiant, billed.Honoraires });
            Assert.Contains("2024-0201|Dossier Tremblay", ReportExport.Pdf(m_firm, stats));
        }
    }
}
