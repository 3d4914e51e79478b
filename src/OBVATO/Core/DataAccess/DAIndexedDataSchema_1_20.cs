/*
 * Declares indexed-data schema version 1.20, an internal class. It extends 1.19 by supplying the
 * 1.20 table script and adding two columns to the inherited activity mapping.
 */
using System;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    class DAIndexedDataSchema_1_20 : DAIndexedDataSchema_1_19
    {
        #region Constructors
        /// <summary>
        /// Passes 1.20 up the chain. Later versions such as 1.21 pass their own number through the
        /// second constructor instead.
        /// </summary>
        public DAIndexedDataSchema_1_20(DbStorage storage) : this(new Version(1, 20), storage) { }
        public DAIndexedDataSchema_1_20(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_20.tables;
        }
        /// <summary>
        /// Base runs first to keep the inherited activity columns, then adds the state and the
        /// definition's tax group type id. Versions 1.21 to 1.23 stack further columns on top of
        /// these.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(IndexedActivityAttributes.State, "state");
            mapper.AddMapping(IndexedActivityAttributes.TaxGroupTypeId, "definition_tax_group_type_id");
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_20");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
