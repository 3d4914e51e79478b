/*
 * Exercises the multi-entities hub: its database, its configuration file and the firms it creates.
 * The constructor builds the hub database on the fixture and writes a configuration file in the
 * temporary folder that points at it. Each test opens the hub context from that file. The tests
 * check reading the configuration and the office that the hub schema creates. They also cover
 * stored host passwords, password reset lookups, refusal of a firm without a host, and creation of
 * two firm databases from a template. The last test also creates server databases and users and
 * drops them again in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Xunit;

namespace OBVATO.Tests.MultiEntities
{
    /// <summary>
    /// The multi-entities hub of OBVATO.Core.MultiEntities: its database (MultiEntitiesDb) built by the program's
    /// schema classes, reached through the hub's configuration file.
    /// </summary>
    public class MultiEntitiesTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;
        private readonly string m_configFile;

        public MultiEntitiesTests(DatabaseFixture db)
        {
            m_db = db;
            PostgresDbStorage storage = db.CreateStorage(new MultiEntitiesDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            // Logging out after initialization leaves the hub database with no open session before
            // the tests connect through the configuration file.
            storage.Logout();

            // A unique name per fixture keeps test classes from reading each other's
            // configuration.
            m_configFile = Path.Combine(Path.GetTempPath(), "hub_" + Guid.NewGuid().ToString("N") + ".config");
            MultiEntitiesConfig config = new MultiEntitiesConfig
            {
                Host = db.Host,
                Port = db.Port,
                DatabaseName = db.DatabaseName,
                DbUserName = db.UserName,
                DbPassword = db.Password,
                DbPrefix = "jc_",
                CurrentInfraKey = "local",
                EntityTemplate = db.DatabaseName + "_tpl"
            };
            Assert.True(new JCXmlSerializer().Serialize<MultiEntitiesConfig>(config, m_configFile));
        }

        [Fact]
        public void TheHubContextOfTheConfigurationFileCarriesTheConfiguration()
        {
            Context hub = MultiEntitiesConfig.CreateContext(m_configFile, null);

            Assert.NotNull(hub);
            Assert.True(hub.IsMultiDBEnvironment());
            Assert.Equal("jc_", hub.GetMultiEntitiesConfig().DbPrefix);
            Assert.Equal("local", hub.GetMultiEntitiesConfig().CurrentInfraKey);
            // A configuration path that does not exist gives no context rather than an exception.
            Assert.Null(MultiEntitiesConfig.CreateContext(m_configFile + ".missing", null));
        }

        [Fact]
        public void TheHubsFirstOfficeHoldsItsAddress()
        {
            // The office that the hub's schema step 1.1 makes, in Québec, Canada, in Canadian dollars.
            InfoBureau office = BTInfoBureau.GetInfoBureauFromIdentifier(MultiEntitiesConfig.CreateContext(m_configFile, null), "WEB");

            Assert.NotNull(office);
            Assert.Equal("Bluefield Legal inc.", office.ActorRef.DisplayName);
            NorthAmericanAddress address = Assert.IsType<NorthAmericanAddress>(office.AddressRef);
            Assert.Equal(new[] { "CA", "QC" }, new[] { address.Country.Abbreviation, address.Division.Abbreviation });
            Assert.Equal("CAD", office.CurrencyRef.IsoCode);
        }

        [Fact]
        public void AHostIsStoredWithItsPasswordEncryptedAndReadBackInClear()
        {
            HubHostDBInfoStore store = new HubHostDBInfoStore(m_configFile);
            // Add returns the new host's id, which is then used to read the host back.
            int hostId = store.Add(new DBInfo { Address = "db1.example", Port = 5433, DbUserName = "svc", AsUser = "owner", DbUserPassword = "s3cret!".ToSecureString() });

            DBInfo read = store.Get(hostId);
            Assert.Equal(hostId, read.HostId);
            Assert.Equal("db1.example", read.Address);
            Assert.Equal(5433, read.Port);
            Assert.Equal("svc", read.DbUserName);
            Assert.Equal("owner", read.AsUser);
            Assert.Equal("s3cret!", read.DbUserPassword.ToPlainTextString());
            // The stored form of the password is expected to be non-empty and not to contain the
            // clear text, while the read-back secure string gives the clear text again.
            Assert.False(string.IsNullOrEmpty(read.EncryptedDbUserPassword));
            Assert.DoesNotContain("s3cret!", read.EncryptedDbUserPassword);

            // An id 1000 past the new one is expected to match no host, and Get then returns null.
            Assert.Null(store.Get(hostId + 1000));
        }

        [Fact]
        public void ADisabledUserAskingForANewPasswordIsNotSentAnotherUsersActivation()
        {
            Context hub = MultiEntitiesConfig.CreateContext(m_configFile, null);
            Func<UserLogin> newUser = () =>
            {
                string name = Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
                UserLogin user = new UserLogin(hub) { UserName = name, UserCode = name, IsEnabled = false };
                Assert.Equal(Status.Success, user.Save());
                return user;
            };
            // A later user whose id begins with the first one's (4 and 42) awaits its activation.
            UserLogin first = newUser(), later;
            // Users are created and saved until one's id text starts with the first's: if the
            // first gets 7, users are made until one reaches an id such as 70, and only that last
            // one gets an activation action.
            do later = newUser(); while (!later.Id.ToString().StartsWith(first.Id.ToString()));
            Assert.NotNull(BTAction.Add(new AccountActivationAction { UserId = later.Id }, hub));

            // The first user has no activation of its own, so a reset for it must report no
            // account key even though the later user's id text starts with its id.
            Assert.Equal(Status.AccountKeyNotFound, BTAccount.SendResetPasswordEmail(first.UserName, "https://app/reset?k=" + BTAccount.c_ResetKeyField, hub));
        }

        [Fact]
        public void AFirmWithoutAHostIsNotSaved()
        {
            // The firm has a name but no host, and the save is expected to fail.
            Assert.NotEqual(Status.Success, new Entity(MultiEntitiesConfig.CreateContext(m_configFile, null)) { Name = "Firm" }.Save());
        }

        [Fact]
        public void TwoFirmsMadeOnTheHubOpenTheirContexts()
        {
            Context hub = MultiEntitiesConfig.CreateContext(m_configFile, null);
            string template = hub.GetMultiEntitiesConfig().EntityTemplate;
            PostgresDbStorage server = m_db.CreateStorage(new PostgresDb("postgres", true));
            List<Entity> firms = new List<Entity>();
            try
            {
                // The firm database the settings name as the firms' template, made as JCDb makes a firm's.
                Assert.Equal(Status.Success, server.CreateDatabase(template, new Dictionary<string, string> { { "ENCODING", "UTF8" }, { "TEMPLATE", "template0" } }));
                // The template database is initialized as a firm database so that new firms can be
                // copied from it.
                PostgresDbStorage templateStorage = m_db.CreateStorage(new JCDb(template));
                Assert.True(templateStorage.Initialize(null, true));
                templateStorage.Logout();
                // PostgreSQL will not copy a database while other sessions are connected to it, so
                // the template storage logs out and the pooled connections are cleared before any
                // firm is created from it.
                ConnectionPool.Instance.ClearAll();

                // The hub's records of this infra, its environment and the server of its firms (the settings' one).
                Singleton<HostDBInfoStoreFactory>.Instance.Register(new HubHostDBInfoStore(m_configFile));
                Infra infra = new Infra(hub) { Name = "local", Key = "local" };
                Assert.True(BTInfra.InitializeNewInfra(infra));
                Assert.Equal(Status.Success, new AppEnvironment(hub) { AppEnvKey = "app", InfraId = infra.Id }.Save());
                // The host is the fixture's own server, and CanAddEntity lets firms be placed on
                // it.
                Assert.True(BTHost.InitializeNewHost(new Host(hub) { Address = m_db.Host, Port = m_db.Port, DbUserName = m_db.UserName,
                    DbUserPassword = m_db.Password.ToSecureString(), AsUser = m_db.UserName, CanAddEntity = true, InfraId = infra.Id }));

                for (int i = 0; i < 2; i++)
                {
                    // Each firm is set up in the app environment saved above and created from the
                    // template; its context must then carry the firm's key, database name and
                    // database user.
                    Entity firm = BTEntity.InitializeNewEntity("Firm " + i, "app", null, null, null, null, hub);
                    firms.Add(firm);
                    Assert.Equal(Status.Success, BTEntity.CreateNew(firm, template));
                    Context context = BTEntity.CreateContext(firm, null, true);
                    Assert.Equal(firm.Key, context.GetEntityKey());
                    Assert.Equal(firm.DatabaseName, context.Storage.DbDescriptor.Name);
                    Assert.Equal(firm.DbUserName, context.Storage.User.Name);
                }
                // Two firms made one after the other must not share a key.
                Assert.NotEqual(firms[0].Key, firms[1].Key);
            }
            finally
            {
                // The server storage is connected to the postgres database, so it can drop the
                // template and each firm's database, and then delete each firm's database user.
                server.DeleteDatabase(template);
                foreach (Entity firm in firms)
                {
                    server.DeleteDatabase(firm.DatabaseName);
                    new User(firm.DbUserName, null, new Context { Storage = server }) { IsInternal = true }.Delete();
                }
                server.Logout();
            }
        }
    }
}
