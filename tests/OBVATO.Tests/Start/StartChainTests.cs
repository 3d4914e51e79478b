using System.IO;
using System.Resources;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Licensing;
using OBVATO.Tests.Support;
using OBVATO.Utilities.Extensions;
using Xunit;

namespace OBVATO.Tests.Start
{
    /// <summary>
    /// The non-window steps of the main program's start (OBVATO.Start's App, through the login of part
    /// 038): the settings file, the contexts on the configured PostgreSQL, the login, then the licence.
    /// The licence stays in force: there is no licence key here, so the licensing module cannot be made
    /// and no login takes a licence seat.
    /// </summary>
    public class StartChainTests : IClassFixture<DatabaseFixture>
    {
        private const string c_LoginSchema = "CoreLoginSchema_1_1";
        private readonly DatabaseFixture m_db;

        public StartChainTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void TheLoginFindsTheUserButTheLicenceRefusesItsSeat()
        {
            string configFile = Path.Combine(Path.GetTempPath(), m_db.DatabaseName + ".cfg");
            Assert.True(m_db.CreateConfig().Save(configFile));
            try
            {
                // The firm's database exists before anyone logs in: JCDb creates it (as BTMisc.CreateEmptyDB).
                Assert.True(m_db.CreateStorage(new JCDb(m_db.DatabaseName)).Initialize(null, true));
                CoreInitializer.Intialize();
                // As JCCoreLoginModel.LoginAsync: the instance context (licence seats) and the database
                // context (logins), both from the instance's settings file.
                Context instContext = ContextHelper.CreateContext(configFile, x => new JCLoginDb(x, true), null, true, c_LoginSchema);
                Context ctx = ContextHelper.CreateContext(configFile, x => new JCLoginDb(x, true), null, true, c_LoginSchema);
                Assert.NotNull(instContext);
                Assert.NotNull(ctx);
                Assert.IsType<PostgresDbStorage>(ctx.Storage);
                Assert.Equal(m_db.DatabaseName, ctx.Configuration.DatabaseName);

                UserLogin admin = new UserLogin(ctx) { UserCode = "ADM", UserName = "admin", Password = "s3cret-pass", IsEnabled = true };
                Assert.Equal(Status.Success, admin.Save());
                Assert.Null(UserLogin.LoadWithUserNameAndPwd("admin", "wrong", ctx));
                UserLogin login = UserLogin.LoadWithUserNameAndPwd("ADMIN", "s3cret-pass", ctx);
                Assert.NotNull(login);

                // The licence check: without its key the licensing module can't be made, so the login
                // stops there, and a seat asked for directly is refused the same way.
                Assert.Throws<MissingManifestResourceException>(() => LicensingModule.GetLicensingModule(ctx));
                Assert.Throws<MissingManifestResourceException>(() => BTLicensing.RegisterLogin(login, instContext, false));

                UserSessionCollection sessions = new UserSessionCollection(instContext);
                sessions.Load(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.Closed, false));
                Assert.Empty(sessions);
            }
            finally
            {
                File.Delete(configFile);
            }
        }

        /// <summary>
        /// The login on a database that is still empty creates its schemas (JCLoginDb: base 1.18's
        /// migration reads the lists and the matter types), also right after a schema creation has
        /// failed in the same process: the failed creation's transaction must not stay open on the
        /// connection that goes back to the pool.
        /// </summary>
        [Fact]
        public void TheLoginCreatesItsSchemasOnAnEmptyDatabaseAfterAFailedCreation()
        {
            using (DatabaseFixture empty = new DatabaseFixture())
            {
                CoreInitializer.Intialize();
                PostgresDb baseOnly = new PostgresDb(empty.DatabaseName);
                baseOnly.AddSchema("BaseSchema_1_18");
                Assert.False(empty.CreateStorage(baseOnly).Initialize(null, true));

                // As JCCoreLoginModel's contexts, with the settings already read.
                Context ctx = ContextHelper.CreateContext(empty.UserName, empty.Password.ToSecureString(), null, empty.Host, empty.Port,
                    new JCLoginDb(empty.DatabaseName, true), null, true, c_LoginSchema);
                Assert.NotNull(ctx);
                Assert.Equal(Status.Success, new UserLogin(ctx) { UserCode = "ADM", UserName = "admin", Password = "s3cret-pass", IsEnabled = true }.Save());
            }
        }

        /// <summary>
        /// After the login, ContextWrapper.InitializeTokenContext opens the session's firm database as the
        /// working context with no schema update allowed: a firm database made by JCDb must open so, also
        /// with the schemas whose versions start above 1.0 (the documents' index, the third permissions).
        /// </summary>
        [Fact]
        public void TheWorkingContextOpensTheFirmDatabaseWithoutUpdatingIt()
        {
            string configFile = Path.Combine(Path.GetTempPath(), m_db.DatabaseName + "-work.cfg");
            Assert.True(m_db.CreateConfig().Save(configFile));
            try
            {
                Assert.True(m_db.CreateStorage(new JCDb(m_db.DatabaseName)).Initialize(null, true));
                CoreInitializer.Intialize();

                Context context = ContextHelper.CreateContext(configFile, m_db.DatabaseName, x => new JCDb(x, true), null, false);

                Assert.NotNull(context);
                Assert.True(context.Storage.IsInitialized());
            }
            finally
            {
                File.Delete(configFile);
            }
        }
    }
}
