/*
 * Defines indexed-data schema version 1.39 over 1.38, adding court_number to the matter mapping
 * and using the 1.39 tables resource text as its create query. Through the chain of base calls,
 * the matter mapping accumulates assignee_ids, jurismandat_id, infobureau_id, type_restriction_ids
 * and court_number on top of whatever 1.30 maps. Each version appends its column after those of
 * its predecessor.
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

    internal class DAIndexedDataSchema_1_39 : DAIndexedDataSchema_1_38
    {
        #region Constructor

        public DAIndexedDataSchema_1_39(DbStorage storage)
            : this(new Version(1, 39), storage)
        {
        }

        public DAIndexedDataSchema_1_39(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_39.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // This call must stay first: dropping it would lose every earlier matter column, not
            // just the 1.38 ones.
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(
                IndexedMatterAttributes.CourtNumber,
                "court_number"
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_39");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
