/*
 * Adds the document-user table at version 1.23: the constructor registers business.gdedoc_user
 * with a virtual mapping builder, and the create query is the 1.23 tables script alone. Besides Id
 * and the tracking columns, the mapping holds a document id on gdedoc_id, a user login id on
 * userlogin_id, and read_on.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroSchema_1_23
    /// </summary>
    public class DAJaltetroSchema_1_23 : DAJaltetroSchema_1_22
    {
        /// <summary>
        /// DAJaltetroSchema_1_23
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroSchema_1_23(DbStorage storage) : this(new Version(1, 23), storage)
        {
        }

        /// <summary>
        /// DAJaltetroSchema_1_23
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroSchema_1_23</returns>
        public DAJaltetroSchema_1_23(Version version, DbStorage storage) : base(version, storage)
        {
            // Registration goes through the method group of a virtual builder, so an override in a
            // later version extends this mapping while this stays the one registration.
            RegisterTable(JaltetroEntity.JaltetroDocUser, "business.gdedoc_user", BuildJaltetroDocUserMapping);
        }


        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected virtual void BuildJaltetroDocUserMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // Tracking columns come from the inherited AddTrackingMappings and are placed after
            // Id, as in the file extension table.
            AddTrackingMappings(mapper);
            mapper.AddMapping(JaltetroDocUserAttributes.JaltetroDocId, "gdedoc_id");
            mapper.AddMapping(JaltetroDocUserAttributes.UserLoginId, "userlogin_id");
            mapper.AddMapping(JaltetroDocUserAttributes.ReadOn, "read_on");
        }

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Base is not called, so the scripts of earlier versions are not part of this query.
            return this.Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_23.tables;
        }

        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_23"));
        private Logger m_logger;
    }
}
