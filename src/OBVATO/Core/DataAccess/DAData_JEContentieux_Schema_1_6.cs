/*
 * Declares version 1.6 of the JEContentieux data schema on top of DAData_JEContentieux_Schema_1_5.
 * It passes Version(1, 6) down the constructor chain, and its creation query adds no script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.Storage;
using System;
using Logging = OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAData_JEContentieux_Schema_1_6 : DAData_JEContentieux_Schema_1_5
    {
        /// <summary>
        /// Version(1, 6) reaches DASchema through every earlier constructor, together with the 1.0
        /// name.
        /// </summary>
        public DAData_JEContentieux_Schema_1_6(DbStorage storage)
            : this(new Version(1, 6), storage)
        {
        }

        public DAData_JEContentieux_Schema_1_6(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        /// <summary>
        /// The override has no base call, so nothing from 1.5 or earlier is appended here.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = this.Storage.CreateQueryBuilder();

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
                    m_logger = Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_6");
                }

                return m_logger;
            }
        }
#endregion
    }
}
