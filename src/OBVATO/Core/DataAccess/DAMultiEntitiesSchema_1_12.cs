/*
 * Schema description for version 1.12, which registers no new table, adds one more column to the
 * entity mapping, and uses the 1.12 create script in place of the one from 1.11.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_12 : DAMultiEntitiesSchema_1_11
    {
        private Logger m_logger;

        public DAMultiEntitiesSchema_1_12(DbStorage storage) : this(new Version("1.12"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_12(Version version,
                                          DbStorage storage) : base(version, storage)
        {
            // NO Table in this version
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // This replaces the inherited create text rather than extending it.
            query += MultiEntitiesSchemaRes_1_12.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Runs the whole inherited chain first, so the entity table carries the 1.10
            // update-window columns before the type column is added.
            base.BuildEntityMapping(mapper);

            mapper.AddMapping(EntityAttributes.EntityType, "entity_type");
        }

        #endregion
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_12");
                return m_logger;
            }
        }
    }
}
