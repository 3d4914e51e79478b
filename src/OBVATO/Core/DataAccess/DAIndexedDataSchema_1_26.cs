/*
 * Declares indexed data schema version 1.26 on top of 1.25. It appends
 * IndexedDataSchemaRes_1_26.tables to its create query and adds erc_actor_id to the matter
 * mapping.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.IndexedData;

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_26 : DAIndexedDataSchema_1_25
    {
		private Logger m_logger;

        public DAIndexedDataSchema_1_26(DbStorage storage)
            : this(new Version(1, 26), storage)
        {
        }

        public DAIndexedDataSchema_1_26(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder()
                + IndexedDataSchemaRes_1_26.tables;
        }
        /// <summary>
        /// The 1.25 matter mapping runs first so that its columns stay, and then ERCActorId is
        /// mapped to erc_actor_id. Versions 1.28 and 1.30 extend this same chain.
        /// </summary>
        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(IndexedMatterAttributes.ERCActorId, "erc_actor_id");
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_26");
				}
				return m_logger;
			}
		}
		
    }

}
