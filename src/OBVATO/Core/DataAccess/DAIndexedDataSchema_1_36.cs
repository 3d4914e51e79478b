/*
 * Defines indexed-data schema version 1.36 over 1.35, whose only change is its create query, built
 * from the 1.36 tables resource text. All mappings come unchanged from earlier versions. The
 * version-less constructor passes Version(1, 36) through the two-argument one to the 1.35
 * constructor.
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

    internal class DAIndexedDataSchema_1_36 : DAIndexedDataSchema_1_35
    {
        #region Constructor

        public DAIndexedDataSchema_1_36(DbStorage storage)
            : this(new Version(1, 36), storage)
        {
        }

        public DAIndexedDataSchema_1_36(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // The base query, which is empty in 1.35, is not included.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_36.tables;
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_36");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
