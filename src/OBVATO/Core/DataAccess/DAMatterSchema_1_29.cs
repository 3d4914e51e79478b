/*
 * Matter schema 1.29 adds the referencement entity. The constructor registers it against
 * business.referencement with BuildReferencementMapping, and the create script comes from the 1.29
 * tables resource. The mapping puts id first, then the inherited tracking and lifetime helpers,
 * then six referencement fields.
 */
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMatterSchema_1_29 : DAMatterSchema_1_28
    {
        public DAMatterSchema_1_29(DbStorage storage)
            : this(storage, new Version(1, 29))
        {
        }

        /// <summary>
        /// Registration happens after the 1.28 constructor has finished, so older tables are
        /// registered first.
        /// </summary>
        public DAMatterSchema_1_29(DbStorage storage,
            Version version
            )
            : base(storage, version)
        {
            RegisterTable(MatterEntity.Referencement,
             "business.referencement", BuildReferencementMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.29 resource goes into the new builder.
            return Storage.CreateQueryBuilder( ) + MatterSchemaRes_1_29.tables;
        }

        /// <summary>
        /// Virtual so that a later version can extend this map by calling it first and then adding
        /// its own columns.
        /// </summary>
        protected virtual void BuildReferencementMapping(
            StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            // These inherited helpers are called before the referencement-specific columns.
            AddTrackingMappings(mapper);
            AddLifetimeMappings(mapper);

            mapper.AddMapping(ReferencementAttributes.ActorId, "actor_id");
            mapper.AddMapping(ReferencementAttributes.ObjectClassId, "object_class_id");
            mapper.AddMapping(ReferencementAttributes.ObjectId, "object_id");
            mapper.AddMapping(ReferencementAttributes.ParentId, "parent_id");
            mapper.AddMapping(ReferencementAttributes.IncentiveMode, "incentive_mode");
            mapper.AddMapping(ReferencementAttributes.IncentiveValue, "incentive_value");
        }

        # region private section

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAMatterSchema_1_29"
                    );
                }

                return m_logger;
            }
        }

        # endregion // private section

        # region private fields

         private Logger m_logger;

         # endregion // private fields
    }
}
