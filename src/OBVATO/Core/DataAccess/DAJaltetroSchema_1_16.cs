using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Document indexing step for version 1.16. It registers business.jaltetro_netgovern for indexing
    /// records.
    /// </summary>
    public class DAJaltetroSchema_1_16 : DAJaltetroSchema_1_15
    {
        public DAJaltetroSchema_1_16(DbStorage storage)
            : this(new Version(1, 16), storage)
        {
        }

        /// <summary>
        /// The base constructor runs first, so earlier tables are registered before jaltetro_netgovern
        /// is added.
        /// </summary>
        public DAJaltetroSchema_1_16(Version version, DbStorage storage)
            : base(version, storage)
        {
            RegisterTable(JaltetroEntity.JaltetroNetGovern, "business.jaltetro_netgovern", BuildJaltetroNetGovernMapping);
        }

        /// <summary>
        /// Returns only the 1.16 script, which must create jaltetro_netgovern.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_16.tables;
        }

        /// <summary>
        /// Virtual so a later step can extend it. Only id and tracking columns are shared with
        /// other entities.
        /// </summary>
        protected virtual void BuildJaltetroNetGovernMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            AddTrackingMappings(mapper);

            // The attribute names and column names differ here: DocId maps to jaltetro_doc_id, Status
            // to doc_status and IndexerId to netgovern_id.
            mapper.AddMapping(JaltetroNetGovernAttributes.DocId,     "jaltetro_doc_id");
            mapper.AddMapping(JaltetroNetGovernAttributes.Batch,     "batch");
            mapper.AddMapping(JaltetroNetGovernAttributes.Status,    "doc_status");
            mapper.AddMapping(JaltetroNetGovernAttributes.IndexerId, "netgovern_id");
        }

        # region private section

        /// <summary>
        /// The logger is created lazily and cached.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.
                              GetLogger(
                    "OBVATO.Core.DataAccess.DAJaltetroSchema_1_15"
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
