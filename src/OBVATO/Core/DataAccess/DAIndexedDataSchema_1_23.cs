/*
 * Declares indexed-data schema version 1.23. It adds a matter description and a matter client name
 * to the indexed activity mapping and contributes no create script.
 */
using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAIndexedDataSchema_1_23 : DAIndexedDataSchema_1_22
    {
        #region Constructors
        public DAIndexedDataSchema_1_23(DbStorage storage) : this(new Version(1, 23), storage) { }
        public DAIndexedDataSchema_1_23(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// Returns a fresh builder with nothing appended and skips base, so this version issues no
        /// table statements of its own.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
        /// <summary>
        /// Base runs first, so matter_description and matter_client_name follow tec_date from 1.22
        /// and all earlier activity columns.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(IndexedActivityAttributes.MatterDescription, "matter_description");
            mapper.AddMapping(IndexedActivityAttributes.MatterClientName, "matter_client_name");
        }
        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and kept in m_logger.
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
