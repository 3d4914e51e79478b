/*
 * Defines schema version 1.11, which uses the 1.11 table text and empty index queries and extends
 * five entity mappings. Each mapping override calls its base version first, so the mapper keeps
 * every column from earlier versions. Matter, activity, matter actor and planning then gain
 * restriction flag columns, and actors gain client_number and lawyer_id. The constructors chain
 * upward with Version 1.11 unless a later subclass passes its own version.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DataAccess IndexedData schema version 1.11 
    /// </summary>
    internal class DAIndexedDataSchema_1_11 : DAIndexedDataSchema_1_10
    {
        #region ctor
        public DAIndexedDataSchema_1_11(DbStorage storage) :
           this(new Version(1, 11), storage)
        {
        }

        public DAIndexedDataSchema_1_11(Version version,
            DbStorage storage) :
            base(version, storage)
        {
        }
        #endregion ctor

        #region Logger
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_10");
                return m_logger;
            }
        } Logger m_logger;
        #endregion Logger

        #region Build queries

        #region Create queries
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() +
                IndexedDataSchemaRes_1_11.tables;
        }

        protected override QueryBuilder BuildCreateTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }
        #endregion Create queries

        #region Remove queries
        protected override QueryBuilder BuildRemoveTableIndexesQuery(Enum entity = null)
        {
            return Storage.CreateQueryBuilder();
        }

        #endregion Remove queries

        #endregion Build queries

        #region Mappings

        /// <summary>
        /// The base call comes first so earlier matter columns are mapped before is_restricted is
        /// added. Dropping it would lose the columns mapped by earlier versions.
        /// </summary>
        protected override void BuildMatterMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterMapping(mapper);

            mapper.AddMapping(IndexedMatterAttributes.IsRestricted, "is_restricted");
        }

        protected override void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            base.BuildActivityMapping(mapper);

            mapper.AddMapping(IndexedActivityAttributes.MatterIsRestricted, "matter_is_restricted");
        }

        /// <summary>
        /// BuildMatterActorMapping is declared in 1.9. This override is reached through the
        /// delegate registered there, because a delegate built from a virtual method calls the most
        /// derived override.
        /// </summary>
        protected override void BuildMatterActorMapping(StorageAttributesMapper mapper)
        {
            base.BuildMatterActorMapping(mapper);

            mapper.AddMapping(IndexedMatterActorAttributes.MatterIsRestricted, "matter_is_restricted");
        }

        /// <summary>
        /// Planning follows the same pattern: the delegate registered in 1.7 ends up here, and base
        /// runs 1.8 and then 1.7 before matter_is_restricted is appended.
        /// </summary>
        protected override void BuildPlanningMapping(StorageAttributesMapper mapper)
        {
            base.BuildPlanningMapping(mapper);

            mapper.AddMapping(IndexedPlanningAttributes.MatterIsRestricted, "matter_is_restricted");
        }

        protected override void BuildActorMapping(StorageAttributesMapper mapper)
        {
            base.BuildActorMapping(mapper);

            mapper.AddMapping(IndexedActorAttributes.ClientNumber, "client_number");
            mapper.AddMapping(IndexedActorAttributes.LawyerId, "lawyer_id");
        }

        #endregion Mappings
    }
}
