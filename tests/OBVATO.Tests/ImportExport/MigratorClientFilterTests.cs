/*
 * Checks Migrator with the fixture database as source. It first runs only the pre-import step,
 * which works out which matters, clients and actors a matter-list migration takes along. It then
 * runs a full migration into a second database, and finally FeeImporter alone. The matter list is
 * a temporary file of quoted matter numbers, one per line, read with MigrationFilter.FromList.
 */
using System.IO;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.ImportExport;
using OBVATO.Utilities;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.ImportExport
{
    /// <summary>
    /// The actors a migration of listed matters takes along (Migrator, before its importers run):
    /// the clients of the listed matters, and the contact (respondent) of each of those clients,
    /// which the client import then maps. Then the whole migration of listed matters, to another
    /// firm's database.
    /// </summary>
    public class MigratorClientFilterTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Calls BeforeMigrating from a subclass, so the ids it collects on MigrationContext can be
        /// checked without any importer running.
        /// </summary>
        private sealed class FilteringMigrator : Migrator
        {
            public FilteringMigrator(MigrationContext context) : base(context) { }

            public bool Filter()
            {
                return BeforeMigrating();
            }
        }

        private readonly Context m_context;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test opens its own storage on the
        /// shared fixture database. Rows saved by one test stay visible to the next, which is why
        /// matter numbers differ between tests.
        /// </summary>
        public MigratorClientFilterTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        // The intervenor roles come with the firm data.
        private int RoleItemId(int systemId)
        {
            // The Id returned is the classification item id that RelationClassItemIds and
            // Intervenor.RoleId take, not the system id.
            return BTClassification.GetClassificationItemBySystemId(systemId, ClassificationSystemIds.IntervenorRole, m_context).Id;
        }

        private int SavedActor(string name, int companyId = 0)
        {
            PhysicalActor actor = new PhysicalActor(m_context) { FirstName = name, LastName = "Test" };
            // A companyId of 0 means no employer, and CompanyId is then left unset.
            if (companyId != 0)
                actor.CompanyId = companyId;
            Assert.Equal(Status.Success, actor.Save());
            return actor.Id;
        }

        private int SavedClient(string number, int respondentId)
        {
            int actorId = SavedActor("Client" + number);
            // Joins the client number to its actor and to its contact through RespondentId; the
            // actor id is returned because the migration lists hold actor ids.
            Assert.Equal(Status.Success, new ClientBO(m_context) { Number = number, ActorId = actorId, RespondentId = respondentId }.Save());
            return actorId;
        }

        [Fact]
        public void TheClientsOfTheListedMattersComeWithTheirContacts()
        {
            int clientRole = RoleItemId(IntervenorRoleSystemIds.Client);
            int responsibleRole = RoleItemId(IntervenorRoleSystemIds.MatterResponsible);

            int lawyer = SavedActor("Avocat");
            int contact = SavedActor("Contact");
            int otherContact = SavedActor("Autre");
            int client = SavedClient("C-1", contact);
            int otherClient = SavedClient("C-2", otherContact);

            Matter listed = new Matter(m_context) { Number = "2024-0301", Description = "Listé" };
            Matter other = new Matter(m_context) { Number = "2024-0302", Description = "Autre" };
            Assert.Equal(Status.Success, listed.Save());
            Assert.Equal(Status.Success, other.Save());
            // The listed matter has the lawyer as responsible and the client as client; the other
            // matter has only the other client.
            Assert.Equal(Status.Success, new IndexedMatterActor(m_context) { MatterId = listed.Id, ActorId = lawyer, RelationClassItemIds = new[] { responsibleRole } }.Save());
            Assert.Equal(Status.Success, new IndexedMatterActor(m_context) { MatterId = listed.Id, ActorId = client, RelationClassItemIds = new[] { clientRole } }.Save());
            Assert.Equal(Status.Success, new IndexedMatterActor(m_context) { MatterId = other.Id, ActorId = otherClient, RelationClassItemIds = new[] { clientRole } }.Save());

            string numbers = Path.GetTempFileName();
            File.WriteAllLines(numbers, new[] { "\"2024-0301\"" });
            try
            {
                // Source and target are the same context, since only the filtering step runs.
                var migration = new MigrationContext(m_context, m_context)
                {
                    MigrationMatterFilter = MigrationFilter.FromList,
                    MatterNumbersFilePath = numbers,
                    MigrateClients = true,
                    MigrateIntervenors = true,
                    IsSourceWeb = true,
                };
                Assert.True(new FilteringMigrator(migration).Filter());

                // Traced through: matter 2024-0301 brings its client, the client brings its
                // contact through RespondentId, and the responsible lawyer comes as an intervenor.
                // Matter 2024-0302, its client and that client's contact stay out.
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

        [Fact]
        public void TwoPeopleAndTheirMattersMoveToAnotherFirmDatabase()
        {
            int clientRole = RoleItemId(IntervenorRoleSystemIds.Client);
            // Jeanne is the client of her matter and works for Zinc, not a party; Marc is a party of
            // his with no role (older data).
            MoralActor zinc = new MoralActor(m_context) { Name = "Zinc" };
            Assert.Equal(Status.Success, zinc.Save());
            // Jeanne gets the client role and employer Zinc; Marc gets role 0, so RoleId is never
            // set, and company 0, so no employer.
            foreach (var (name, role, company) in new[] { ("Jeanne", clientRole, zinc.Id), ("Marc", 0, 0) })
            {
                Matter matter = new Matter(m_context) { Number = "2024-05" + name, Description = "Bail",
                    MatterTypeId = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, m_context).Id };
                Intervenor party = new Intervenor(m_context) { ActorId = SavedActor(name, company) };
                if (role != 0)
                    party.RoleId = role;
                matter.Intervenors.Add(party);
                Assert.Equal(Status.Success, matter.Save());
            }

            string numbers = Path.GetTempFileName();
            File.WriteAllLines(numbers, new[] { "\"2024-05Jeanne\"", "\"2024-05Marc\"" });
            // A second database, separate from the source and disposed at the end of the block.
            using (DatabaseFixture other = new DatabaseFixture())
            {
                // The other firm's database, with its office.
                PostgresDbStorage storage = other.CreateStorage(new JCDb(other.DatabaseName));
                Assert.True(storage.Initialize(null, true));
                Context target = new Context { Storage = storage, CurrentUserCode = "tester" };
                MoralActor firm = new MoralActor(target) { Name = "Cabinet" };
                Assert.Equal(Status.Success, firm.Save());
                Assert.Equal(Status.Success, new InfoBureau(target) { ActorId = firm.Id, Identifiant = "MTL" }.Save());

                // UseSourceNumbers keeps the source matter numbers in the target, and the load by
                // number below depends on that.
                var migration = new MigrationContext(m_context, target) { MigrationMatterFilter = MigrationFilter.FromList, MatterNumbersFilePath = numbers, MigrateClients = true, MigrateIntervenors = true, UseSourceNumbers = true, IsSourceWeb = true };
                bool moved = new Migrator(migration).Migrate();
                // The list file is deleted before moved is asserted, so a false result still
                // removes it.
                File.Delete(numbers);
                Assert.True(moved);

                MatterCollection matters = new MatterCollection(target);
                Assert.Equal(Status.Success, matters.Load(new Criterion(MatterEntity.Matter, MatterAttributes.Number, new[] { "2024-05Jeanne", "2024-05Marc" }, Criterion.Operators.In)));
                // Each migrated matter must have exactly one intervenor, a person whose first name
                // matches the matter; sorting makes the check independent of load order.
                Assert.Equal(new[] { "2024-05Jeanne Jeanne", "2024-05Marc Marc" }, matters.Select(x => x.Number + " " + ((PhysicalActor)x.Intervenors.Single().Actor).FirstName).OrderBy(x => x));
                // Only Jeanne's person has a company, and it arrives as Zinc even though Zinc is a
                // party to no matter.
                Assert.Equal(new[] { "Zinc" }, matters.Select(x => ((PhysicalActor)x.Intervenors.Single().Actor).Company?.Name).Where(x => x != null));
            }
        }

        [Fact]
        public void AFeeForMatterTypesThatAreNotMigratedTakesNoneOfTheSourceIds()
        {
            Employee lawyer = new Employee(Singleton<ActorCreator>.Instance.Create(SavedActor("Paul"), m_context), m_context);
            Assert.Equal(Status.Success, lawyer.Save());
            int civil = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Civil, ClassificationSystemIds.MatterTypes, m_context).Id;
            // The fee belongs to the employee through ObjectClassId and ObjectId and is limited to
            // the Civil matter type.
            Fee fee = new Fee(m_context) { Code = "CIV", Amount = 250m, ObjectClassId = ClassIds.Get(typeof(Employee)), ObjectId = lawyer.Id, MatterTypeIds = new[] { civil } };
            Assert.Equal(Status.Success, fee.Save());

            // No matter type mapping is filled in; only the employee is mapped, to itself, so the
            // fee's owner can be resolved.
            var migration = new MigrationContext(m_context, m_context);
            migration.Mappings.EmployeeMapping.Add(lawyer.Id, lawyer.Id);
            Assert.True(new FeeImporter(migration).Import());
            // The new fee id comes from FeeMapping; its MatterTypeIds is empty, so the unmapped
            // Civil id was not carried over.
            Assert.Empty(Singleton<FeeCreator>.Instance.Create(migration.Mappings.FeeMapping.Get(fee.Id), m_context).MatterTypeIds);
        }
    }
}
