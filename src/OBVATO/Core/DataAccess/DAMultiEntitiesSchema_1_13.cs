/*
 * Schema description for version 1.13, which registers no table and maps one more entity column,
 * the current version, on top of the 1.12 mappings; its create query comes from the 1.13 resource.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_13 : DAMultiEntitiesSchema_1_12
    {
        private Logger m_logger;

        /// <summary>
        /// Defaults the version to 1.13 when none is given.
        /// </summary>
        public DAMultiEntitiesSchema_1_13(DbStorage storage) : this(new Version("1.13"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_13(Version version,
                                          DbStorage storage) : base(version, storage)
        {
            // NO Table in this version
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // Only the 1.13 script is used; earlier create scripts are not concatenated here.
            query += MultiEntitiesSchemaRes_1_13.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        protected override void BuildEntityMapping(StorageAttributesMapper mapper)
        {
            // Base first, so the 1.10 window columns and the 1.12 type column stay mapped
            // alongside the new one.
            base.BuildEntityMapping(mapper);

            mapper.AddMapping(EntityAttributes.CurrentVersion, "current_version");
        }

        #endregion
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_13");
                return m_logger;
            }
        }
    }
}
