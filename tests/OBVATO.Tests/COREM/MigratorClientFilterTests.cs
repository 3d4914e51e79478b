using System.Collections.Generic;
using System.IO;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.COREM
{
    /// <summary>
    /// The actors a migration of listed matters takes along (Migrator, before its importers run):
    /// the clients of the listed matters, and the contact (respondent) of each of those clients,
    /// which the client import then maps.
    /// </summary>
    public class MigratorClientFilterTests : IClassFixture<DatabaseFixture>
    {
        private sealed class FilteringMigrator : Migrator
        {
            public FilteringMigrator(MigrationContext context) : base(context) { }

            public bool Filter()
            {
                return BeforeMigrating();
            }
        }

        private readonly Context m_context;

        public MigratorClientFilterTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        private int RoleItemId(int systemId)
        {
            ClassificationItem existing = BTClassification.GetClassificationItemBySystemId(systemId, ClassificationSystemIds.IntervenorRole, m_context);
            if (existing != null)
                return existing.Id;
            ClassificationDef roles = BTClassification.GetClassificationDef(m_context, ClassificationSystemIds.IntervenorRole, true)
                ?? BTClassification.CreateClassificationDef("Rôle", ClassificationSystemIds.IntervenorRole, null, m_context);
            ClassificationItem item = BTClassification.CreateClassificationItem(roles, new Dictionary<string, string> { { "fr", "R" + systemId }, { "en", "R" + systemId } }, m_context, null, systemId);
            Assert.Equal(Status.Success, item.Save());
            return item.Id;
        }

        private int SavedActor(string name)
        {
            PhysicalActor actor = new PhysicalActor(m_context) { FirstName = name, LastName = "Test" };
            Assert.Equal(Status.Success, actor.Save());
            return actor.Id;
        }

        private int SavedClient(string number, int respondentId)
        {
            int actorId = SavedActor("Client" + number);
            Assert.Equal(Status.Success, new ClientBO(m_context) { Number = number, ActorId = actorId, RespondentId = respondentId }.Save());
            return actorId;
        }

        [Fact]
        public void TheClientsOfTheListedMattersComeWithTheirContacts()
        {
            int clientRole = RoleItemId(IntervenorRoleSystemIds.Client);
            int responsibleRole = RoleItemId(IntervenorRoleSystemIds.MatterResponsible);
            foreach (int systemId in new[] { IntervenorRoleSystemIds.ClientResponsible, IntervenorRoleSystemIds.SupplierResponsible, IntervenorRoleSystemIds.Employee, IntervenorRoleSystemIds.EmployeeInvolvedInMatter })
                RoleItemId(systemId);

            int lawyer = SavedActor("Avocat");
            int contact = SavedActor("Contact");
            int otherContact = SavedActor("Autre");
            int client = SavedClient("C-1", contact);
            int otherClient = SavedClient("C-2", otherContact);

            Matter listed = new Matter(m_context) { Number = "2024-0301", Description = "Listé" };
            Matter other = new Matter(m_context) { Number = "2024-0302", Description = "Autre" };
            Assert.Equal(Status.Success, listed.Save());
            Assert.Equal(Status.Success, other.Save());
            Assert.Equal(Status.Success, new IndexedMatterActor(m_context) { MatterId = listed.Id, ActorId = lawyer, RelationClassItemIds = new[] { responsibleRole } }.Save());
            Assert.Equal(Status.Success, new IndexedMatterActor(m_context) { MatterId = listed.Id, ActorId = client, RelationClassItemIds = new[] { clientRole } }.Save());
            Assert.Equal(Status.Success, new IndexedMatterActor(m_context) { MatterId = other.Id, ActorId = otherClient, RelationClassItemIds = new[] { clientRole } }.Save());

            string numbers = Path.GetTempFileName();
            File.WriteAllLines(numbers, new[] { "\"2024-0301\"" });
            try
            {
                var migration = new MigrationContext(m_context, m_context)
                {
                    MigrationMatterFilter = MigrationFilter.FromList,
                    MatterNumbersFilePath = numbers,
                    MigrateClients = true,
                    MigrateIntervenors = true,
                    IsSourceWeb = true,
                };
                Assert.True(new FilteringMigrator(migration).Filter());

                Assert.Equal(new[] { listed.Id }, migration.MatterIds);
                Assert.Equal(new[] { client }, migration.ClientActorIds);
                Assert.Contains(contact, migration.ActorIds);
                Assert.Contains(lawyer, migration.ActorIds);
                Assert.DoesNotContain(otherClient, migration.ActorIds);
                Assert.DoesNotContain(otherContact, migration.ActorIds);
            }
            finally
            {
                File.Delete(numbers);
            }
        }
    }
}
