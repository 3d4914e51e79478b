using System;
using System.IO;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Xunit;

namespace OBVATO.Tests.CORE2
{
    /// <summary>
    /// The multi-entities hub of part 019: its database (MultiEntitiesDb) built by the program's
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
            storage.Logout();

            m_configFile = Path.Combine(Path.GetTempPath(), "hub_" + Guid.NewGuid().ToString("N") + ".config");
            MultiEntitiesConfig config = new MultiEntitiesConfig
            {
                Host = db.Host,
                Port = db.Port,
                DatabaseName = db.DatabaseName,
                DbUserName = db.UserName,
                DbPassword = db.Password,
                DbPrefix = "jc_",
                CurrentInfraKey = "local"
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
            Assert.Null(MultiEntitiesConfig.CreateContext(m_configFile + ".missing", null));
        }

        [Fact]
        public void AHostIsStoredWithItsPasswordEncryptedAndReadBackInClear()
        {
            HubHostDBInfoStore store = new HubHostDBInfoStore(m_configFile);
            int hostId = store.Add(new DBInfo { Address = "db1.example", Port = 5433, DbUserName = "svc", AsUser = "owner", DbUserPassword = "s3cret!".ToSecureString() });

            DBInfo read = store.Get(hostId);
            Assert.Equal(hostId, read.HostId);
            Assert.Equal("db1.example", read.Address);
            Assert.Equal(5433, read.Port);
            Assert.Equal("svc", read.DbUserName);
            Assert.Equal("owner", read.AsUser);
            Assert.Equal("s3cret!", read.DbUserPassword.ToPlainTextString());
            Assert.False(string.IsNullOrEmpty(read.EncryptedDbUserPassword));
            Assert.DoesNotContain("s3cret!", read.EncryptedDbUserPassword);

            Assert.Null(store.Get(hostId + 1000));
        }
    }
}
