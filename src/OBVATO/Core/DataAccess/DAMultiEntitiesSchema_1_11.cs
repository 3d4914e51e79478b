/*
 * Schema description for version 1.11, which registers no table, adds one column to the
 * scheduled-update mapping inherited from 1.10, and returns the 1.11 create script.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Resources;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DAMultiEntitiesSchema_1_11 : DAMultiEntitiesSchema_1_10
    {
        private Logger m_logger;

        public DAMultiEntitiesSchema_1_11(DbStorage storage) : this(new Version("1.11"), storage)
        {
        }

        public DAMultiEntitiesSchema_1_11(Version version,
                                          DbStorage storage) : base(version, storage)
        {
            // NO Table in this version
        }

        #region Query Builders (CREATE, ...)

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder query = Storage.CreateQueryBuilder();

            // Only this version's table script is returned; the 1.10 script is not appended.
            query += MultiEntitiesSchemaRes_1_11.tables;

            return query;
        }

        #endregion

        #region Database Mappings

        protected override void BuildScheduledUpdate(StorageAttributesMapper mapper)
        {
            // Because 1.10 registers BuildScheduledUpdate as a virtual-method delegate, this
            // override is the one used for the scheduled-update table; calling base first keeps
            // all 1.10 columns.
            base.BuildScheduledUpdate(mapper);

            mapper.AddMapping(ScheduledUpdateAttributes.UpdateResults, "update_results");
        }

        #endregion
        
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMultiEntitiesSchema_1_11");
                return m_logger;
            }
        }
    }
}
