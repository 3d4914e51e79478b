/*
 * Defines schema version 1.14, which creates no tables of its own and instead carries the matter
 * actor index statements defined with version 1.9. Its mappings and table registrations are
 * inherited from 1.13.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.14 
    /// </summary>
    internal class DAIndexedDataSchema_1_14 : DAIndexedDataSchema_1_13
    {
        #region ctor
        public DAIndexedDataSchema_1_14(DbStorage storage) :
            this(new Version(1, 14), storage)
        {
        }

        public DAIndexedDataSchema_1_14(Version version,
            DbStorage storage) :
            base(version, storage)
        {
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_14");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        /// <summary>
        /// Returns an empty builder, so this version contributes no table creation statements.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }

        /// <summary>
        /// Reuses the 1.9 resource rather than a 1.14 one, so the matter actor indexes return after
        /// versions 1.10 to 1.13 produced none. The entity argument is not consulted.
        /// </summary>
        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder() +
               IndexedDataSchemaRes_1_9.createMatterActorIndexes;
        }
        #endregion Create queries

        #region Remove queries
        /// <summary>
        /// Pairs with the create query above, using the 1.9 delete text for the same indexes.
        /// </summary>
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder() +
               IndexedDataSchemaRes_1_9.deleteMatterActorIndexes;
        }

        #endregion Remove queries

        #endregion Build queries
    }
}
