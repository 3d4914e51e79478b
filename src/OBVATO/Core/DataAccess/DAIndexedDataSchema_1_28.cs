/*
 * Declares indexed data schema version 1.28 on top of 1.27. It appends
 * IndexedDataSchemaRes_1_28.tables to its create query and adds type_system_id to the matter
 * mapping.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.IndexedData;

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_28 : DAIndexedDataSchema_1_27
    {
		private Logger m_logger;

        public DAIndexedDataSchema_1_28(DbStorage storage)
            : this(new Version(1, 28), storage)
        {
        }

        public DAIndexedDataSchema_1_28(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder()
                + IndexedDataSchemaRes_1_28.tables;
        }
        /// <summary>
        /// The base call reaches the 1.26 override through 1.27, so the mapper already holds
        /// erc_actor_id and the 1.25 columns before TypeSystemId is mapped to type_system_id.
        /// </summary>
        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(IndexedMatterAttributes.TypeSystemId, "type_system_id");
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_28");
				}
				return m_logger;
			}
		}
		
    }

}
