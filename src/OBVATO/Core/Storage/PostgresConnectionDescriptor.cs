/*
 * Connection descriptor for a PostgreSQL host, built from a host descriptor or from a host and
 * port. The parameterless constructor serves deserialization, which sets the host descriptor
 * afterwards. ToString renders the host and port for display.
 */
using System;
using System.Data.Common;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Xml.Serialization;

namespace OBVATO.Core.Storage
{
    public class PostgresConnectionDescriptor : ConnectionDescriptor
    {
        #region Constructors and Destructor
        public PostgresConnectionDescriptor()
        {
        }

        public PostgresConnectionDescriptor(PostgresHostDescriptor hostDesc) : base(hostDesc)
        {
        }

        public PostgresConnectionDescriptor(string host, Int32 port)
            : base(new PostgresHostDescriptor(host, port))
        {
        }
        #endregion

        #region Public
        public override String ToString()
        {
            // A direct cast: a host descriptor of another type throws InvalidCastException, and a
            // null one throws when Host is read.
            PostgresHostDescriptor host = (PostgresHostDescriptor)m_hostDescriptor;

            return string.Format("Host: {0}; Port: {1}", host.Host, host.Port);
        }
        #endregion

        #region Private
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.PostgresConnectionDescriptor");
                }

                return m_logger;
            }
        }
        #endregion
    }
}
