/*
 * Declares indexed-data schema version 1.22, which supplies the 1.22 table script and adds a
 * tec_date column to the indexed activity mapping.
 */
using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAIndexedDataSchema_1_22 : DAIndexedDataSchema_1_21
    {
        #region Constructors
        public DAIndexedDataSchema_1_22(DbStorage storage) : this(new Version(1, 22), storage) { }
        public DAIndexedDataSchema_1_22(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// Does not call base; only the 1.22 script follows the fresh builder.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_22.tables;
        }
        /// <summary>
        /// Base runs first, so tec_date comes after every activity column mapped through 1.21.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(IndexedActivityAttributes.TecDate, "tec_date");
        }
        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_22");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
