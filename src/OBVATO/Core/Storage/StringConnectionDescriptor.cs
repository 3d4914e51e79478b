/*
 * Connection descriptor built from a raw connection string plus a storage type. The string is
 * parsed only for PostgreSQL, which fills the host, port, database name and a user with an empty
 * password. For any other type those properties stay unset and the host descriptor remains null.
 */
using OBVATO.Core.DataObjects;
using Npgsql;
using System;
using System.Security;

namespace OBVATO.Core.Storage
{
    public class StringConnectionDescriptor : ConnectionDescriptor
    {
        public StringConnectionDescriptor(string connectionString, StorageType storageType) : base(null)
        {
            ConnectionString = connectionString;
            m_StorageType = storageType;

            if (m_StorageType == StorageType.Postgresql)
            {
                NpgsqlConnectionStringBuilder connStringBuilder = new NpgsqlConnectionStringBuilder(connectionString);
                m_hostDescriptor = new PostgresHostDescriptor(connStringBuilder.Host, connStringBuilder.Port);

                DatabaseName = connStringBuilder.Database;
                Host = connStringBuilder.Host;
                Port = connStringBuilder.Port;
                CurrentUser = new OBVATO.Core.DataObjects.User(connStringBuilder.Username, new SecureString(), null);
                // Replaced with the builder's normalized output, so it may differ in form from the
                // string passed in.
                ConnectionString = connStringBuilder.ConnectionString;
            }
        }
        
        public String ConnectionString { get; private set; }

        protected StorageType m_StorageType { get; set; }

        public string DatabaseName { get; private set; }

        public String Host
        {
            get; private set;
        }

        public Int32 Port
        {
            get; private set;
        }

        public User CurrentUser { get; private set; }
    }
}
