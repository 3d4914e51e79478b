/*
 * Declares version 1.10 of the JEContentieux data schema on top of
 * DAData_JEContentieux_Schema_1_9. Its version is passed down the constructor chain, and its
 * creation query is the single 1.10 data script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEContentieux_Schema_1_10 : DAData_JEContentieux_Schema_1_9
    {
        /// <summary>
        /// Version(1, 10) reaches DASchema unchanged through every earlier constructor, together
        /// with the 1.0 name.
        /// </summary>
        public DAData_JEContentieux_Schema_1_10(DbStorage storage)
            : this(new Version(1, 10), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_10(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// There is no base call, so only the 1.10 script is appended and nothing from 1.9 or
        /// earlier.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

            query += Data_JE_SchemaRes_1_10.data;

            return query;
        }

#region Logging stuff.
        private Logging.Logger m_logger;
        private Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_10");
                }

                return m_logger;
            }
        }
#endregion
    }
}
