/*
 * Schema description for version 1.17, which adds no table and maps one more entity column, the
 * force-update flag, on top of all earlier entity columns; its create query comes from the 1.17
 * resource.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_17 : DAMultiEntitiesSchema_1_16
    {
        private Logger m_logger;

        public DAMultiEntitiesSchema_1_17(DbStorage storage) : this(new Version("1.17"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_17(Version version,
                                          DbStorage storage) : base(version, storage)
        {
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // This replaces the 1.16 create text rather than appending to it.
            query += MultiEntitiesSchemaRes_1_17.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // The base chain adds entity columns from every earlier version, ending with the 1.14
            // edition link, before this flag is added.
            base.BuildEntityMapping(mapper);

            mapper.AddMapping(EntityAttributes.ForceUpdate, "force_update");
        }

        #endregion
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_17");
                return m_logger;
            }
        }
    }
}
