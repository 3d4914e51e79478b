// Shared fixture for the tests that need a real PostgreSQL database.
//
//   public class MyTests : IClassFixture<DatabaseFixture>
//   {
//       readonly DatabaseFixture m_db;
//       public MyTests(DatabaseFixture db) { m_db = db; }
//       [Fact] public void X() { DbStorage storage = m_db.CreateStorage(new JCDb(m_db.DatabaseName)); ... }
//   }
//
// The server comes from the settings OBVATO_DB_HOST, OBVATO_DB_PORT, OBVATO_DB_USER and
// OBVATO_DB_PASSWORD (obvtest and .ci/run set them; 127.0.0.1, 5432 and postgres when unset,
// no password). Each fixture creates a fresh, empty database named "obvato_test_<guid>" through
// the program's own PostgresDbStorage (on the server's "postgres" database) and drops it in
// Dispose. CreateStorage logs the program's storage in on that database as an internal user (the
// user of the settings); Initialize on it creates the schemas of the descriptor. CreateConfig
// gives the same settings as the program's ApplicationConfig.
using System;
using System.Collections.Generic;
using System.Security;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Tests.Support
{
    public sealed class DatabaseFixture : IDisposable
    {
        public DatabaseFixture()
        {
            Host = Setting("OBVATO_DB_HOST", "127.0.0.1");
            Port = int.Parse(Setting("OBVATO_DB_PORT", "5432"));
            UserName = Setting("OBVATO_DB_USER", "postgres");
            Password = Setting("OBVATO_DB_PASSWORD", string.Empty);
            DatabaseName = "obvato_test_" + Guid.NewGuid().ToString("N");

            PostgresDbStorage server = CreateServerStorage();
            try
            {
                Status status = server.CreateDatabase(DatabaseName, new Dictionary<string, string> { { "ENCODING", "UTF8" }, { "TEMPLATE", "template0" } });
                if (status != Status.Success)
                    throw new InvalidOperationException("The test database " + DatabaseName + " could not be created: " + status);
            }
            finally
            {
                server.Logout();
            }
        }

        public string Host { get; private set; }
        public int Port { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// The fresh database of this fixture.
        /// </summary>
        public string DatabaseName { get; private set; }

        public ConnectionDescriptor ConnectionDescriptor
        {
            get { return new PostgresConnectionDescriptor(Host, Port); }
        }

        /// <summary>
        /// The user of the settings, as the program logs in its own service user.
        /// </summary>
        public User CreateUser()
        {
            return new User(string.Empty, UserName, ToSecureString(Password)) { IsInternal = true };
        }

        /// <summary>
        /// The program's storage on a database of the server (by default this fixture's one, with
        /// the schemas of the descriptor), logged in; Initialize creates the schemas.
        /// </summary>
        public PostgresDbStorage CreateStorage(DatabaseDescriptor descriptor)
        {
            PostgresDbStorage storage = new PostgresDbStorage(descriptor, ConnectionDescriptor);
            if (!storage.Login(CreateUser()))
                throw new InvalidOperationException("Cannot log in on " + descriptor.Name + " at " + Host + ":" + Port);
            return storage;
        }

        /// <summary>
        /// The settings as the program's ApplicationConfig (host, port, database, user, password).
        /// </summary>
        public ApplicationConfig CreateConfig()
        {
            return new ApplicationConfig
            {
                Host = Host,
                Port = Port,
                DatabaseName = DatabaseName,
                DbUserName = UserName,
                DbPassword = Password
            };
        }

        public void Dispose()
        {
            ConnectionPool.Instance.ClearAll();
            PostgresDbStorage server = CreateServerStorage();
            try
            {
                server.DeleteDatabase(DatabaseName);
            }
            finally
            {
                server.Logout();
            }
        }

        private PostgresDbStorage CreateServerStorage()
        {
            return CreateStorage(new PostgresDb("postgres", true));
        }

        private static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        private static SecureString ToSecureString(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }
}
