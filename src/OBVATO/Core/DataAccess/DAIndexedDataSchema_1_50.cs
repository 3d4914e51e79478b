/*
 * Indexed data schema 1.50 extends 1.49 with one extra matter column, corpo_actor_id. The create
 * script is swapped for the 1.50 resource, and the matter mapping is extended rather than
 * replaced.
 */
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_50 : DAIndexedDataSchema_1_49
    {
        public DAIndexedDataSchema_1_50(DbStorage storage)
            :this(new Version(1, 50), storage)
        {}

        public DAIndexedDataSchema_1_50(Version version, DbStorage storage)
            :base(version, storage)
		{
		}

        protected override QueryBuilder BuildCreateQuery()
        {
            // The base override is not called, so the builder carries only the 1.50 tables
            // resource.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_50.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // The base mapping runs first so that the columns mapped by 1.49 and earlier stay in
            // place; the new column is added on top of them.
            base.BuildMatterMapping(mapper);

            mapper.AddMapping(IndexedMatterAttributes.CorpoActorId, "corpo_actor_id");
        }

        # region private section

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAIndexedDataSchema_1_50"
                    );
                }

                return m_logger;
            }
        }

        # endregion // private section

        # region private fields

        private Logger m_logger;

        # endregion // private fields
    }
}
