/*
 * Defines indexed-data schema version 1.34 over 1.33. The create query is the 1.34 tables resource
 * text, and the matter mapping extends the 1.33 one with type_restriction_ids. The single-argument
 * constructor fixes version 1.34 and delegates to the two-argument form that subclasses use to
 * pass their own version.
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

    internal class DAIndexedDataSchema_1_34 : DAIndexedDataSchema_1_33
    {
        #region Constructor

        public DAIndexedDataSchema_1_34(DbStorage storage)
            : this(new Version(1, 34), storage)
        {
        }

        public DAIndexedDataSchema_1_34(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedDataSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + IndexedDataSchemaRes_1_34.tables;
        }

        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            // All 1.33 matter mappings, including infobureau_id, are added before
            // type_restriction_ids.
            base.BuildMatterMapping(mapper);
            mapper.AddMapping(
                IndexedMatterAttributes.MatterTypeRestrictionIds,
                "type_restriction_ids"
                );
        }

        #endregion

        #region class private members

        /// <summary>
        /// The logger is created on the first read of this property and cached in m_logger for
        /// later reads.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_33");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
