using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// The firm database (JCDb) installs the login schema's last versions (core_login 1.51-1.54
    /// and core_login\2): a login keeps its identifier (user_login.identifier, 1.53), which the
    /// time sheet reads for each entry.
    /// </summary>
    public class LoginSchemaTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public LoginSchemaTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void LoginFoundByItsCodeKeepsItsIdentifier()
        {
            PostgresDbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            Context context = new Context { Storage = storage };

            PhysicalActor lawyer = new PhysicalActor(context) { FirstName = "Luc", LastName = "Gagnon" };
            Assert.Equal(Status.Success, lawyer.Save());
            UserLogin login = new UserLogin(context) { UserCode = "LG", UserName = "lgagnon", Password = "s3cret-pass", IsEnabled = true, ActorId = lawyer.Id, Identifiant = "LG-042" };
            Assert.Equal(Status.Success, login.Save());

            UserLogin read = BTUserLogin.FindByUserCode("LG", context);
            Assert.Equal("LG-042", read.Identifiant);
            Assert.Equal(login.Id, read.Id);
        }
    }
}
