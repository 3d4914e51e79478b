/*
 * Defines schema version 1.12: the 1.12 table text, no index create or remove statements, and one
 * extra activity column. All other mappings and table registrations are inherited from 1.11 and
 * below.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.12 
    /// </summary>
    internal class DAIndexedDataSchema_1_12 : DAIndexedDataSchema_1_11
    {
        #region ctor
        public DAIndexedDataSchema_1_12(DbStorage storage) :
           this(new Version(1, 12), storage)
        {
        }

        public DAIndexedDataSchema_1_12(Version version,
            DbStorage storage) :
            base(version, storage)
        {
        }
        #endregion ctor

        #region Logger
        /// <summary>
        /// Creates the named logger once and reuses it afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_12");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_12.tables;
        }

        /// <summary>
        /// Returns an empty builder and does not call base, so this version adds no index
        /// statements, whatever entity is passed.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        #endregion Create queries

        #region Remove queries
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        #endregion Remove queries

        #endregion Build queries

        #region Mappings
        /// <summary>
        /// For a 1.12 instance, the base call runs the 1.11 override, which reaches the 1.6 one.
        /// After the columns from 1.5 and earlier, activity columns are therefore added as
        /// planning_id, completed, immutable, matter_is_restricted and finally all_day.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(IndexedActivityAttributes.AllDay, "all_day");
           
        }
        #endregion Mappings
    }
}
