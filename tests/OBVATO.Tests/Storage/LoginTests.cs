/*
 * Tests logins against the fixture's PostgreSQL server through PostgresDbStorage, using throwaway
 * roles and databases created with raw SQL or the storage's own database calls. Three cases must
 * each give a definite result: a refused password gives a false login, a password changed after
 * login gives InvalidCredential, and a database dropped after login gives NotFound.
 */
using System.Security;
using Npgsql;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Storage
{
    /// <summary>
    /// Logins and the statuses the storage gives when the server refuses a user or the database is
    /// gone.
    /// </summary>
    public class LoginTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public LoginTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AWrongPasswordFailsTheLoginAndLeavesTheStorageUninitialized()
        {
            PostgresDbStorage storage = new PostgresDbStorage(new PostgresDb(m_db.DatabaseName), m_db.ConnectionDescriptor);

            // A false login must also leave the storage uninitialized and without a current user.
            Assert.False(storage.Login(new User(string.Empty, m_db.UserName, Secure("not the password")) { IsInternal = true }));
            Assert.False(storage.IsInitialized());
            Assert.Null(storage.User);
        }

        [Fact]
        public void ATransactionOfAUserWhosePasswordChangedGivesInvalidCredential()
        {
            // A random suffix keeps the role unique across runs, and the finally block drops it
            // even when an assertion fails.
            string role = "obvato_test_" + System.Guid.NewGuid().ToString("N").Substring(0, 12);
            RunOnServer("CREATE ROLE " + role + " LOGIN PASSWORD 'first'");
            try
            {
                PostgresDbStorage storage = new PostgresDbStorage(new PostgresDb(m_db.DatabaseName),
                    new PostgresConnectionDescriptor(m_db.Host, m_db.Port) { ConnectionPoolDisabled = true });
                Assert.True(storage.Login(new User(string.Empty, role, Secure("first")) { IsInternal = true }));

                RunOnServer("ALTER ROLE " + role + " PASSWORD 'second'");

                Assert.Equal(Status.InvalidCredential, storage.Transaction(() => Status.Success, false, false));
            }
            finally
            {
                RunOnServer("DROP ROLE IF EXISTS " + role);
            }
        }

        [Fact]
        public void AMissingDatabaseIsReportedAndGivesNotFound()
        {
            string name = "obvato_test_gone_" + System.Guid.NewGuid().ToString("N").Substring(0, 12);
            PostgresDbStorage server = m_db.CreateStorage(new PostgresDb("postgres"));
            // A second storage on the postgres maintenance database creates and later drops the
            // database, while the storage under test stays logged in to it.
            Assert.Equal(Status.Success, server.CreateDatabase(name));

            PostgresDbStorage storage = new PostgresDbStorage(new PostgresDb(name),
                new PostgresConnectionDescriptor(m_db.Host, m_db.Port) { ConnectionPoolDisabled = true });
            Assert.True(storage.Login(m_db.CreateUser()));

            Assert.Equal(Status.Success, server.DeleteDatabase(name));
            Assert.False(server.IsDatabaseExist(name));
            // The login succeeded while the database existed, so only the next transaction finds
            // it gone.
            Assert.Equal(Status.NotFound, storage.Transaction(() => Status.Success, false, false));
        }

        /// <summary>
        /// Runs one statement on the postgres maintenance database with the fixture's credentials
        /// and pooling off, and disposes the command and connection afterwards.
        /// </summary>
        private void RunOnServer(string sql)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder
            {
                Host = m_db.Host, Port = m_db.Port, Username = m_db.UserName, Password = m_db.Password, Database = "postgres", Pooling = false
            };
            using (NpgsqlConnection connection = new NpgsqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Copies the text character by character into the SecureString that User takes.
        /// </summary>
        private static SecureString Secure(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text)
                secure.AppendChar(c);
            return secure;
        }
    }
}
