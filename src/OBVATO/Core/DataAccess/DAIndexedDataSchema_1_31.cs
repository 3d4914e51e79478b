/*
 * Defines version 1.31 of the indexed-data schema as a step over 1.30. Its create query is built
 * from the 1.31 tables resource text, and its matter mapping adds the assignee_ids column. The
 * one-argument constructor fixes 1.31; a later version such as 1.32 calls the two-argument one
 * with its own number, which flows unchanged down to the base.
 */
#region Using Directives

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{

    internal class DAIndexedDataSchema_1_31 : DAIndexedDataSchema_1_30
    {
        #region Constructor

        public DAIndexedDataSchema_1_31(DbStorage storage)
            : this(new Version(1, 31), storage)
        {
        }

        public DAIndexedDataSchema_1_31(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only this version's resource text goes into the builder; the base query is not
            // included.
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_31.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(
                IndexedMatterAttributes.AssigneeIds,
                "assignee_ids"
                );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_31");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
