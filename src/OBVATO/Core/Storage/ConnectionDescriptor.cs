/*
 * Describes how to reach a storage backend: a host descriptor plus connection-pool settings. It
 * converts itself to and from a serializable form, and that form always carries a PostgreSQL
 * storage type, host and port. The pool timeout is read lazily from application settings on first
 * access, unless something has already set it, as deserialization does.
 */
using OBVATO.Core.Serialization;
using OBVATO.Utilities.Extensions;
using System;
using System.Configuration;

namespace OBVATO.Core.Storage
{
    public abstract class ConnectionDescriptor
    {
        /// <summary>
        /// Fallback pool timeout, used when the setting is absent or cannot be read.
        /// </summary>
        public const int c_DefaultConnectionPoolTimeout = 10;

        protected ConnectionDescriptor()
        {
        }

        protected ConnectionDescriptor(HostDescriptor hostDescriptor)
        {
            m_hostDescriptor = hostDescriptor;
        }

        public HostDescriptor HostDescr
        {
            get
            {
                return m_hostDescriptor;
            }
        }

        public Boolean ConnectionPoolDisabled
        {
            get; set;
        }

        public int ConnectionPoolTimeout
        {
            get
            {
                // Configuration is consulted at most once per instance; after that, or after the
                // internal setter runs, the cached value wins.
                if (!m_ConnectionPoolTimeout.HasValue)
                {
                    // Assigned before the try, so if the settings lookup or the conversion throws,
                    // the property still returns 10.
                    m_ConnectionPoolTimeout = c_DefaultConnectionPoolTimeout;
                    try
                    {
                        m_ConnectionPoolTimeout = ConfigurationManager.AppSettings["PostgreSQLConnectionIdleTimeout"].ToInteger(c_DefaultConnectionPoolTimeout);
                    }
                    catch
                    {
                        // ignore
                    }
                }

                return m_ConnectionPoolTimeout.Value;
            }
            internal set
            {
                m_ConnectionPoolTimeout = value;
            }
        }

        internal SerializableConnectionDescriptor ToSerializableConnectionDescriptor()
        {
            // The result of CastTo is null-checked below; a null result serializes as a null host
            // and port 0.
            PostgresHostDescriptor hostDesc = HostDescr.CastTo<PostgresHostDescriptor>();
            return new SerializableConnectionDescriptor
            {
                StorageType = StorageType.Postgresql,
                ConnectionPoolDisabled = ConnectionPoolDisabled,
                ConnectionPoolTimeout = ConnectionPoolTimeout,
                Host = hostDesc == null ? null : hostDesc.Host,
                Port = hostDesc == null ? 0 : hostDesc.Port
            };
        }

        internal static ConnectionDescriptor FromSerializableConnectionDescriptor(SerializableConnectionDescriptor connectionDescriptor)
        {
            // Always rebuilds a PostgreSQL descriptor, whatever the serialized storage type. The
            // timeout goes through the internal setter, so the deserialized value is kept and
            // configuration is never read.
            return new PostgresConnectionDescriptor
            {
                m_hostDescriptor = new PostgresHostDescriptor(
                    connectionDescriptor.Host,
                    connectionDescriptor.Port),
                ConnectionPoolDisabled = connectionDescriptor.ConnectionPoolDisabled,
                ConnectionPoolTimeout = connectionDescriptor.ConnectionPoolTimeout
            };
        }

        protected HostDescriptor m_hostDescriptor;
        protected string m_connectionString;
        private int? m_ConnectionPoolTimeout;
    }
}
