/*
 * Checks that a payer row in the provisional invoice wizard shows the reference number of the
 * matter intervenor whose actor is the chosen respondent. It also checks that the number follows
 * each new choice.
 */
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The payers of a matter in the provisional invoice wizard (ClientProvisionalInvoiceWizardModel.Payers):
    /// the person who answers for each and that person's reference number on the matter.
    /// </summary>
    public class MatterPayerTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public MatterPayerTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ThePayersRespondentShowsTheReferenceNumberOfThePersonChosenLast()
        {
            Context context = NewFirm.Open(m_db);
            PhysicalActor client = NewFirm.NewPerson(context, "Marie", "Tremblay");
            PhysicalActor lawyer = NewFirm.NewPerson(context, "Luc", "Gagnon");
            Matter matter = NewFirm.NewMatter(context, client, lawyer);
            // Each of the two intervenors gets its own reference number, saved with the matter
            // before the wizard is built on the matter's id.
            matter.Intervenors.First(x => x.ActorId == client.Id).ReferenceNumber = "T-100";
            matter.Intervenors.First(x => x.ActorId == lawyer.Id).ReferenceNumber = "G-200";
            Assert.Equal(Status.Success, matter.Save());

            // The wizard is built for this one matter, and Single asserts that it offers exactly
            // one payer row.
            PayerCollectionItemModel payer = new ClientProvisionalInvoiceWizardModel(context, new[] { matter.Id }, matter.Id).Payers.Single();
            payer.RepondantActorId = client.Id;
            Assert.Equal("T-100", payer.RepondantReferenceNumber);
            // Switching to the lawyer must replace T-100 with G-200 rather than keep the first
            // number.
            payer.RepondantActorId = lawyer.Id;
            Assert.Equal("G-200", payer.RepondantReferenceNumber);
        }
    }
}
