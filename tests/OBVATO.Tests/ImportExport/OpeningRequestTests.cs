/*
 * Checks that an opening request read by BTPoco.FillMatter ends up as a saved matter whose party
 * keeps an address in a country the program does not list. The test fills a new civil matter from
 * a request with one party and one address, then loads the matter again by its id. It expects the
 * address to come back as an international address whose first line starts with the street line.
 */
using System.Collections.Generic;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.Poco;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// A matter opening request sent by an outside application (BTPoco.FillMatter, which reads
    /// the request's matter, parties and their addresses into a new matter) on the firm's
    /// database.
    /// </summary>
    public class OpeningRequestTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public OpeningRequestTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        [Fact]
        public void AnAddressInACountryNotListedIsKeptAsAnInternationalAddress()
        {
            Matter matter = new Matter(m_context) { MatterTypeId = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, m_context).Id };
            ActorPoco party = new ActorPoco { FirstName = "Paul", LastName = "Roy", Addresses = new List<AddressPoco> {
                new AddressPoco { Address = "12 Haute rue", City = "Port", Province = "Nord", PostalCode = "1234", Country = "Atlantide" } } };

            // FillMatter receives the unsaved matter and the request; a success status here is
            // followed by a reload by id, so filling also saves the matter.
            Assert.Equal(Status.Success, BTPoco.FillMatter(matter, new MatterPoco { Number = "2024-0900", Intervenors = new List<IntervenorPoco> { new IntervenorPoco { Role = "Demandeur", Person = party } } }));

            Matter read = new Matter(matter.Id, m_context);
            Assert.Equal(Status.Success, read.Load());
            // The nested Single calls require exactly one party on the matter and exactly one
            // address on that party.
            Address address = Assert.Single(Assert.Single(read.Intervenors).Actor.Addresses);
            Assert.StartsWith("12 Haute rue", Assert.IsType<InternationalAddress>(address).FirstLine);
        }
    }
}
