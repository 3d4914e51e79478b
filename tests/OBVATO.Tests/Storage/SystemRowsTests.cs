/*
 * Checks that a freshly initialized firm database holds the rows the code looks up by system id.
 * One test logs in a user who has no roles and checks two things: the profile falls back to the
 * system administrator role, and the matter list's preset criteria then return matters of three
 * types. The other test shows that IsAlrodorZone follows the role of whichever login is current.
 */
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// A fresh firm database holds the system rows that the code reads by system id: the system
    /// roles and the matter type features.
    /// </summary>
    public class SystemRowsTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public SystemRowsTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void ALoggedInAdministratorSeesMattersOfEveryType()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            // As the login screen does: a login with no role is given the SystemAdmin role.
            UserLogin login = new UserLogin(context) { UserCode = "ADM", UserName = "admin", Password = "s3cret-pass", IsEnabled = true };
            Assert.Equal(Status.Success, login.Save());
            // SetCurrentProfileIds reads the current login, so CurrentLoginId must be set before
            // it is called.
            context.CurrentLoginId = login.Id;
            context.SetCurrentProfileIds();
            // The expected array holds a single id found by system id, which also proves that the
            // system role row exists.
            Assert.Equal(new[] { BTRole.GetBySystemId(RoleSystemId.SystemAdmin, context).Id }, context.CurrentProfileIds);

            // Each type is looked up by its system id in the matter types classification, so these
            // rows must be present in a fresh database before the matters can be saved.
            int[] typeSystemIds = { MatterTypeSystemIds.Civil, MatterTypeSystemIds.Criminal, MatterTypeSystemIds.Labor };
            int[] matterIds = typeSystemIds.Select(x =>
            {
                // Appending the type's system id makes each matter number different.
                Matter matter = new Matter(context) { Number = "2024-03" + x, Description = "Dossier",
                    MatterTypeId = BTClassification.GetClassificationItemBySystemId(x, ClassificationSystemIds.MatterTypes, context).Id };
                Assert.Equal(Status.Success, matter.Save());
                return matter.Id;
            }).ToArray();

            // The matter lists' preset criteria (type restrictions included).
            IndexedMatterCollection list = new IndexedMatterCollection(context);
            Assert.Equal(Status.Success, list.Load(BTMatter.BuildIndexedMatterPresetCriteria(null, null, context, true)));
            // Both id lists are sorted before the comparison because load order is not under test;
            // the administrator must see exactly the three matters, no more and no fewer.
            Assert.Equal(matterIds.OrderBy(x => x), list.Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void AContextSwitchedToAnotherLoginAsksThatLoginsJurisZoneRole()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            // The virtual minute book's role, as publishing to JurisZone makes it (FileSharingWeb).
            Role jurisZone = BTRole.CreateNew("JurisZone", context);
            // The role is marked by its system id, the value the zone check below depends on.
            jurisZone.SystemId = RoleSystemId.VirutalMinuteBookUsers;
            Assert.Equal(Status.Success, jurisZone.Save());
            UserLogin visitor = new UserLogin(context) { UserCode = "ZONE", UserName = "zone", Password = "s3cret-pass", IsEnabled = true };
            visitor.RoleLinks.Add(new RoleLink(context) { RoleId = jurisZone.Id });
            Assert.Equal(Status.Success, visitor.Save());
            UserLogin lawyer = new UserLogin(context) { UserCode = "LAW", UserName = "lawyer", Password = "s3cret-pass", IsEnabled = true };
            Assert.Equal(Status.Success, lawyer.Save());

            // IsAlrodorZone is read again after each change of CurrentLoginId, and its answer
            // changes, so it follows the current login rather than keeping its first result.
            context.CurrentLoginId = visitor.Id;
            Assert.True(context.IsAlrodorZone);
            context.CurrentLoginId = lawyer.Id;
            Assert.False(context.IsAlrodorZone);
        }
    }
}
