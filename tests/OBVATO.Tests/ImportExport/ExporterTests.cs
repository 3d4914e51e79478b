/*
 * Exports actors and matters as data contracts or a file, then imports them back under the same
 * instance name, checking that the exported ids update the existing rows instead of adding new
 * ones. SavedActor saves a person with one email and reloads it, so each export works from what
 * the database holds. Every exporter here turns classifications off, and the last test shows that
 * an actor never saved, given to an exporter with no instance name, gives no container.
 */
using System.IO;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.DataContracts;
using OBVATO.ImportExport;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// The export of OBVATO.ImportExport (Exporter, as file sharing and the matter report hand an actor or
    /// matter to it) and the import of such an export (Importer, as file sharing reads it back)
    /// on the firm's database.
    /// </summary>
    public class ExporterTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public ExporterTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        /// <summary>
        /// Reloads the actor by id after the save, so the export reads the stored emails and not
        /// the in-memory list.
        /// </summary>
        private PhysicalActor SavedActor(string firstName, string lastName, string email)
        {
            PhysicalActor saved = new PhysicalActor(m_context) { FirstName = firstName, LastName = lastName };
            saved.Emails.Add(new Email(m_context) { Address = email });
            Assert.Equal(Status.Success, saved.Save());
            PhysicalActor actor = new PhysicalActor(saved.Id, m_context);
            Assert.Equal(Status.Success, actor.Load());
            return actor;
        }

        [Fact]
        public void AnActorIsExportedUnderItsIdWithItsEmails()
        {
            PhysicalActor actor = SavedActor("Marie", "Tremblay", "marie@example.com");

            // Classifications are turned off, so the exported actor's Classifications is expected
            // to stay null.
            DCJCDataContainer container = new Exporter(m_context, "firm") { ExportClassifications = false }.ExportActor(actor);

            Assert.Equal("firm", container.InstanceName);
            DCPhysicalActor exported = Assert.Single(container.PhysicalActors);
            // The exported id is the database id written as a string.
            Assert.Equal(actor.Id.ToString(), exported.Id);
            Assert.Equal("Marie", exported.FirstName);
            Assert.Equal("Tremblay", exported.LastName);
            Assert.Equal("marie@example.com", Assert.Single(exported.Emails).Address);
            Assert.Null(exported.Classifications);
        }

        [Fact]
        public void AnExportOfThisInstallationImportedBackUpdatesTheSameActor()
        {
            PhysicalActor actor = SavedActor("Julie", "Gagnon", "julie@example.com");
            DCJCDataContainer container = new Exporter(m_context, "firm") { ExportClassifications = false }.ExportActor(actor);
            // Only the container is edited; the database keeps the old last name until the import.
            container.PhysicalActors[0].LastName = "Gagnon-Roy";

            // The importer is given the same instance name as the export, and the reads below
            // expect the existing actor to be updated, not copied.
            Assert.True(new Importer(m_context, "firm").Import(container));

            PhysicalActor read = new PhysicalActor(actor.Id, m_context);
            Assert.Equal(Status.Success, read.Load());
            // The first name and the email are unchanged, and Assert.Single expects the email not
            // to be duplicated.
            Assert.Equal("Julie", read.FirstName);
            Assert.Equal("Gagnon-Roy", read.LastName);
            Assert.Equal("julie@example.com", Assert.Single(read.Emails).Address);
        }

        [Fact]
        public void MattersExportedToAFileAreReadAndImportedBackByTheSameInstallation()
        {
            // The office every imported matter is given (as a new firm's database gets it).
            MoralActor office = new MoralActor(m_context) { Name = "Bureau" };
            NorthAmericanAddress officeAddress = new NorthAmericanAddress(office, m_context) { CivicAddress = "1234 Office street", City = "Québec" };
            office.Addresses.Add(officeAddress);
            Assert.Equal(Status.Success, office.Save());
            Assert.Equal(Status.Success, new InfoBureau(m_context) { ActorRef = office, AddressRef = officeAddress, Identifiant = "HQ", CurrencyId = 7 }.Save());

            PhysicalActor client = SavedActor("Paul", "Lavoie", "paul@example.com");
            Matter matter = new Matter(m_context) { Number = "2024-0100", Description = "Vente d'immeuble" };
            // The matter type is the Civil classification item; the export is expected to write
            // its system id, not the item id.
            matter.MatterTypeId = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, m_context).Id;
            // The client is linked as intervenor, so the export also carries that actor.
            matter.Intervenors.Add(new Intervenor(m_context) { Actor = client });
            Assert.Equal(Status.Success, matter.Save());
            string file = Path.GetTempFileName();
            try
            {
                // As the matter list's "export XML" writes the file and the import screen reads it.
                Assert.True(new Exporter(m_context, "firm") { ExportClassifications = false }.ExportMatters(file, new[] { matter }));
                Importer importer = new Importer(m_context, "firm");
                // The same importer reads the file into a container, which is checked and edited
                // before it is imported.
                DCJCDataContainer container = importer.GetDataContainer(file);

                DCMatter exported = Assert.Single(container.Matters);
                Assert.Equal(matter.Id.ToString(), exported.Id);
                Assert.Equal(MatterTypeSystemIds.Civil, exported.MatterType);
                Assert.Equal("2024-0100", exported.Number);
                // The intervenor comes along in PhysicalActors under its database id.
                Assert.Equal(client.Id.ToString(), Assert.Single(container.PhysicalActors).Id);
                exported.Description = "Vente d'immeuble commercial";

                // Only the description was edited, so the read below must show the new description
                // with the number and the intervenor kept.
                Assert.True(importer.Import(container));
            }
            finally
            {
                // Deleted in finally whether or not the asserts pass.
                File.Delete(file);
            }

            Matter read = new Matter(matter.Id, m_context);
            Assert.Equal(Status.Success, read.Load());
            Assert.Equal("2024-0100", read.Number);
            Assert.Equal("Vente d'immeuble commercial", read.Description);
            // Assert.Single: the import must not add a second intervenor for the same client.
            Assert.Equal(client.Id, Assert.Single(read.Intervenors).ActorId);
        }

        [Fact]
        public void WithoutAnExternalIdNothingIsExported()
        {
            PhysicalActor actor = new PhysicalActor(m_context) { FirstName = "Luc", LastName = "Roy" };

            // The actor was never saved and the exporter has no instance name; the result is
            // expected to be null, not an empty container.
            Assert.Null(new Exporter(m_context).ExportActor(actor));
        }
    }
}
