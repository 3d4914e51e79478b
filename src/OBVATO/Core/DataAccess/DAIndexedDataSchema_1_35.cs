/*
 * Marks indexed-data schema version 1.35 over 1.34 without new tables or mappings; every mapping
 * is inherited as is.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_35 : DAIndexedDataSchema_1_34
    {
        #region Constructor

        public DAIndexedDataSchema_1_35(DbStorage storage)
            : this(new Version(1, 35), storage)
        {
        }

        public DAIndexedDataSchema_1_35(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // Returns a fresh builder with nothing appended, so this version contributes an empty
            // create query while still occupying version 1.35 in the chain.
            return Storage.CreateQueryBuilder();
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                // The first access creates the logger; later reads reuse m_logger.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_35");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
