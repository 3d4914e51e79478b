using System;
using System.Collections.Generic;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// Criteria whose value is a list of transaction types, on the column of one type: the
    /// transactions of one of those types are selected.
    /// </summary>
    public class ArrayCriterionTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ArrayCriterionTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TheTrustEntriesOfAMatterAreListedAndMoveToItsGeneralMatter()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor client = NewFirm.NewPerson(context, "Marie", "Roy");
            Assert.Equal(Status.Success, BTActor.GetClientBO(client, true).Save());
            PhysicalActor lawyer = NewFirm.NewPerson(context, "Luc", "Gagnon");
            Matter child = NewFirm.NewMatter(context, client, lawyer);
            TrustTransaction entry = new TrustTransaction(context) { MatterRef = child, TransType = SubLedgerTransactionType.TrustAdvance };
            TrustDepositModel deposit = new TrustDepositModel(entry);
            deposit.Amount = 1000m;
            Assert.Equal(Status.Success, deposit.Save());

            // The report of client and trust transactions (its types with the default operator).
            ARTransListReport report = new ARTransListReport(context, new DateRange(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)));
            Assert.Equal(entry.Id, Assert.Single((List<RpARTransListItem>)report.FetchData()).TransactionId);

            // A general invoice matter grouping the matter takes its trust entries (Contains).
            Matter general = BTMatter.CreateMatter(MatterTypeSystemIds.GeneralInvoice, context);
            general.Childs.Add(child);
            general = NewFirm.NewMatter(context, client, lawyer, MatterModel.Create(general));
            Assert.Equal(general.Id, Singleton<SubLedgerTransactionCreator>.Instance.Create(entry.Id, context).MatterId);
        }
    }
}
