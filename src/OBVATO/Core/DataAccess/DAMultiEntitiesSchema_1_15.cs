/*
 * Schema description for version 1.15, which adds no table and only extends the 1.14 edition
 * mapping with one column, alongside the 1.15 create script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_15 : DAMultiEntitiesSchema_1_14
    {
        private Logger m_logger;

        public DAMultiEntitiesSchema_1_15(DbStorage storage) : this(new Version("1.15"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_15(Version version,
                                          DbStorage storage) : base(version, storage)
        {
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // Only the 1.15 resource text is used for creation.
            query += MultiEntitiesSchemaRes_1_15.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        protected override void BuildEditionMapping(StorageAttributesMapper mapper)
        {
            // The edition table was registered in 1.14 with a virtual-method delegate, so this
            // override takes effect for it; base first keeps the id, tracking, name and active
            // columns.
            base.BuildEditionMapping(mapper);

            mapper.AddMapping(EditionAttributes.LicenceExternalId, "license_external_id");
        }

        #endregion
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_15");
                return m_logger;
            }
        }
    }
}
