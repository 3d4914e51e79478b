/*
 * Defines version 1.11 of the business schema over 1.10. It registers no new table and changes no
 * mapping; it only supplies its own table fragment.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json.Linq;

namespace OBVATO.Core.DataAccess
{
    internal class DABusinessSchema_1_11 : DABusinessSchema_1_10
    {
        public DABusinessSchema_1_11(DbStorage storage) : this(new Version(1, 11), storage) { }
        public DABusinessSchema_1_11(Version version, DbStorage storage) : base(version, storage) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Holds just the 1.11 table fragment, because the inherited create query is not
            // chained in here.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + BusinessSchemaRes_1_11.tables;

            return result;
        }

        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Created on first read and then kept in m_logger. Being private, it is separate from the
        /// loggers held by the base classes.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_11");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
