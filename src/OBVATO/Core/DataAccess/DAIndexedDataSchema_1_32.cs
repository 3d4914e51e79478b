/*
 * Defines indexed-data schema version 1.32 over 1.31, adding the jurismandat_id column to the
 * matter mapping and using the 1.32 tables resource text as its create query. For example, new
 * DAIndexedDataSchema_1_32(storage) passes Version(1, 32) to the two-argument constructor. That
 * constructor hands it to the 1.31 constructor unchanged, so the whole base chain runs with 1.32.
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

    internal class DAIndexedDataSchema_1_32 : DAIndexedDataSchema_1_31
    {
        #region Constructor

        public DAIndexedDataSchema_1_32(DbStorage storage)
            : this(new Version(1, 32), storage)
        {
        }

        public DAIndexedDataSchema_1_32(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_32.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // The base call runs first, so every column mapped by 1.31 and earlier stays in the
            // mapper ahead of jurismandat_id.
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(
                IndexedMatterAttributes.JurisMandatId,
                "jurismandat_id"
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_32");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
