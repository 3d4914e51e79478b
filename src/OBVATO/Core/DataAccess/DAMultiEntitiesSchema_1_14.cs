/*
 * Schema description for version 1.14, which adds the edition table and links entities to an
 * edition through a new column. The constructor registers the table with BuildEditionMapping,
 * which 1.15 later extends. The create query uses the 1.14 script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_14 : DAMultiEntitiesSchema_1_13
    {
        private Logger m_logger;

        public DAMultiEntitiesSchema_1_14(DbStorage storage) : this(new Version("1.14"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_14(Version version,
                                          DbStorage storage) : base(version, storage)
        {
            // The base constructor chain runs before this body, so this table is registered after
            // every table registered by the earlier constructors.
            RegisterTable(MultiEntitiesEnum.Edition, "multi_entities.edition", BuildEditionMapping);
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            query += MultiEntitiesSchemaRes_1_14.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        /// <summary>
        /// Maps the id, the shared tracking columns, and then the name and active flag; the method
        /// is virtual so later versions can append columns through the registered delegate.
        /// </summary>
        protected virtual void BuildEditionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(EditionAttributes.Name, "name");
            mapper.AddMapping(EditionAttributes.IsActive, "is_active");
        }

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Base first keeps the columns added from 1.10 to 1.13 on the entity table.
            base.BuildEntityMapping(mapper);

            mapper.AddMapping(EntityAttributes.EditionId, "edition_id");
        }
        #endregion
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_14");
                return m_logger;
            }
        }
    }
}
