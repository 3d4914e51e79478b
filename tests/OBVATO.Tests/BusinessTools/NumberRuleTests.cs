using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessTools
{
    /// <summary>
    /// On a new firm database, clients, matters and invoices take their numbers from the firm's
    /// number rules (BTNumberExpression): the rules of its office, and a rule for each matter type.
    /// </summary>
    public class NumberRuleTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public NumberRuleTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AMattersTimeIsInvoicedUnderTheNumbersOfTheRules()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor lawyer = NewFirm.NewPerson(context, "Luc", "Gagnon");
            PhysicalActor person = NewFirm.NewPerson(context, "Marie", "Roy");
            ClientBO client = BTActor.GetClientBO(person, true);
            Assert.Equal(Status.Success, client.Save());

            // A civil matter is numbered as Dossier: the client's number and the matter sequence.
            Matter matter = NewFirm.NewMatter(context, person, lawyer);
            Assert.Equal("00001-00001", matter.Number);

            Activity fee = new Activity(context) { Matter = matter, Definition = BTActivityDefinition.GetActivityDefinition("CORR", context), Description = "Lettre", StartTime = DateTime.Today };
            fee.TimeEntries.Add(new ActivityTime(context) { ActorId = lawyer.Id, ElapsedTime = 1.5m, FeeRate = 200m, OccurredOn = DateTime.Today });
            Assert.Equal(Status.Success, fee.Save());
            ClientTransaction invoice = BTSubLedgerTransaction.CreateInvoiceFromActivities(context, matter, new[] { fee }, DateTime.Today, "Honoraires");
            Assert.Equal(Status.Success, invoice.Save());
            Assert.Equal("00001", invoice.Number);
            Assert.Equal("CR1", invoice.GLTransactionRef.Number);
        }
    }
}
