/*
 * Declares indexed data schema version 1.30 on top of 1.29. It appends
 * IndexedDataSchemaRes_1_30.tables to its create query and adds matter_form_id to the matter
 * mapping.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.IndexedData;

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_30 : DAIndexedDataSchema_1_29
    {
		private Logger m_logger;

        public DAIndexedDataSchema_1_30(DbStorage storage)
            : this(new Version(1, 30), storage)
        {
        }

        public DAIndexedDataSchema_1_30(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder()
                + IndexedDataSchemaRes_1_30.tables;
        }
        /// <summary>
        /// The base chain supplies the 1.25 matter columns plus erc_actor_id from 1.26 and
        /// type_system_id from 1.28, and MatterFormId is mapped last. The 1.29 activity columns are
        /// untouched.
        /// </summary>
        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(IndexedMatterAttributes.MatterFormId, "matter_form_id");
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_30");
				}
				return m_logger;
			}
		}
		
    }

}
