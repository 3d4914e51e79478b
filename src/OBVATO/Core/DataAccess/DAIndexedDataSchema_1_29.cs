/*
 * Declares indexed data schema version 1.29 on top of 1.28. Its create query appends no resource,
 * and it extends the activity mapping, not the matter mapping, with three columns.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.IndexedData;

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_29 : DAIndexedDataSchema_1_28
    {
		private Logger m_logger;

        public DAIndexedDataSchema_1_29(DbStorage storage)
            : this(new Version(1, 29), storage)
        {
        }

        public DAIndexedDataSchema_1_29(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder();
        }
        /// <summary>
        /// After the inherited activity columns, the code type id, its system id and the code color
        /// are mapped to columns that carry a definition_code_ prefix the attribute names lack.
        /// </summary>
        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);
            mapper.AddMapping(IndexedActivityAttributes.CodeTypeId, "definition_code_type_id");
            mapper.AddMapping(IndexedActivityAttributes.CodeTypeSystemId, "definition_code_type_system_id");
            mapper.AddMapping(IndexedActivityAttributes.CodeColor, "definition_code_color");
        }

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_29");
				}
				return m_logger;
			}
		}
		
    }

}
