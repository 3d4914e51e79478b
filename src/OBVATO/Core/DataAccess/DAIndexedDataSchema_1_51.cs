/*
 * Indexed data schema 1.51 builds on 1.50. It takes its create script from the 1.51 tables
 * resource and maps one more share category column, series.
 */
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedDataSchema_1_51: DAIndexedDataSchema_1_50
    {
        public DAIndexedDataSchema_1_51(DbStorage storage)
            :this(new Version(1, 51), storage)
        {}

        /// <summary>
        /// The single-argument constructor routes here with version 1.51; a subclass such as 1.52
        /// calls it with its own version instead.
        /// </summary>
        public DAIndexedDataSchema_1_51(Version version, DbStorage storage)
            :base(version, storage)
		{
		}

        protected override QueryBuilder BuildCreateQuery()
        {
            // Starts from a fresh builder; nothing from the 1.50 override is included.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_51.tables;
        }

        protected override void BuildShareCategoryMapping(StorageAttributesMapper mapper)
        {
            // Inherited share category columns are mapped first, then series is added.
            base.BuildShareCategoryMapping(mapper);

            mapper.AddMapping(IndexedShareCategoryAttributes.Series, "series");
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
                    "OBVATO.Core.DataAccess.DAIndexedDataSchema_1_51"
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
