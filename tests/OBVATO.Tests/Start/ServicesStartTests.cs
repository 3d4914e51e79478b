using System.IO;
using OBVATO.Core;
using OBVATO.Service.Common;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Start
{
    /// <summary>
    /// The services host's start (OBVATO.Service.Common, as OBVATO.Hosts' "services" runs it): the services module
    /// from its settings file logs in to the configured PostgreSQL, registers itself and its settings.
    /// </summary>
    public class ServicesStartTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public ServicesStartTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TheServicesModuleStartsFromItsSettingsFileAndKeepsItsAddress()
        {
            string configFile = Path.Combine(Path.GetTempPath(), m_db.DatabaseName + "-services.cfg");
            Assert.True(m_db.CreateConfig().Save(configFile));
            try
            {
                ServicesModule module = new ServicesModule(configFile, string.Empty);
                Assert.True(module.Initialize());
                Assert.Equal(ServicesSettings1_0.c_DefaultServiceJobDatabaseName, module.ServiceJobDBName);
                module.ServicesBaseAddress = "http://localhost:8733/";

                // The next start of the host finds the same module and the address it was given.
                ServicesModule next = new ServicesModule(configFile, string.Empty);
                Assert.True(next.Initialize());
                Assert.Equal(module.Id, next.Id);
                Assert.Equal("http://localhost:8733/", next.ServicesBaseAddress);
            }
            finally
            {
                File.Delete(configFile);
            }
        }

        [Fact]
        public void AWrongDatabasePasswordStopsTheServicesModule()
        {
            string configFile = Path.Combine(Path.GetTempPath(), m_db.DatabaseName + "-wrong.cfg");
            ApplicationConfig config = m_db.CreateConfig();
            config.DbPassword = m_db.Password + "-wrong";
            Assert.True(config.Save(configFile));
            try
            {
                Assert.False(new ServicesModule(configFile, string.Empty).Initialize());
            }
            finally
            {
                File.Delete(configFile);
            }
        }
    }
}
