/*
 * Declares list schema version 1.4 on top of 1.3. Its create query appends the ListSchemaRes_1_4
 * tables and then the stored procedures, and the classification item mapping gains an is_immutable
 * column.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Utilities;
using Npgsql;

namespace OBVATO.Core.DataAccess
{
    public class DAListSchema_1_4 : DAListSchema_1_3
    {
		private Logger m_logger;

        public DAListSchema_1_4(DbStorage storage)
            : this(new Version(1, 4), storage)
        {
        }

        public DAListSchema_1_4(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
			// Tables come before stored procedures in the combined query, following the order of
			// the + operands.
			return Storage.CreateQueryBuilder() + ListSchemaRes_1_4.tables + ListSchemaRes_1_4.storedprocs;
        }

        /// <summary>
        /// The inherited classification item columns are mapped first, so IsImmutable extends them
        /// rather than replacing them.
        /// </summary>
        protected override void BuildClassificationItemMapping(StorageAttributesMapper mapper)
        {
            base.BuildClassificationItemMapping(mapper);

            mapper.AddMapping(ClassificationItemAttributes.IsImmutable, "is_immutable");
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_4");
				}
				return m_logger;
			}
		}
		
    }
}
