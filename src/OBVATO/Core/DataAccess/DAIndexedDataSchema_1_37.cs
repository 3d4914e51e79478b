/*
 * Defines indexed-data schema version 1.37 over 1.36. Like 1.36, it overrides only the create
 * query, here the 1.37 tables resource text, and leaves every attribute mapping to its bases.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_37 : DAIndexedDataSchema_1_36
    {
        #region Constructor

        /// <summary>
        /// Version(1, 37) is supplied here; subclasses skip this overload and pass their own
        /// version to the one below.
        /// </summary>
        public DAIndexedDataSchema_1_37(DbStorage storage)
            : this(new Version(1, 37), storage)
        {
        }

        public DAIndexedDataSchema_1_37(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.37 text is appended; nothing from 1.36 is repeated.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_37.tables;
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_37");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
