using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroIndexedSchema_1_8
    /// </summary>
    public class DAJaltetroIndexedSchema_1_8 : DAJaltetroIndexedSchema_1_7
    {
        /// <summary>
        /// DAJaltetroIndexedSchema_1_8
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroIndexedSchema_1_8(DbStorage storage) : this(new Version(1, 8), storage)
        {
        }

        /// <summary>
        /// DAJaltetroIndexedSchema_1_8
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroIndexedSchema_1_8</returns>
        public DAJaltetroIndexedSchema_1_8(Version version, DbStorage storage) : base(version, storage)
        {
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.8 table script is emitted. Earlier versions' scripts are applied by their
            // own steps.
            return this.Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_8.tables;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildIndexedJaltetroDocMsgMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the 1.7 message columns; the attachment column is appended after
            // them.
            base.BuildIndexedJaltetroDocMsgMapping(mapper);
            mapper.AddMapping(IndexedJaltetroDocMsgAttributes.Attachment, "attachment");
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected override void BuildIndexedDocMapping(StorageAttributesMapper mapper)
        {
            // The base call keeps the 1.6 document mapping, including extension_name. The
            // check-out flag and the checking-out user's id are added after it.
            base.BuildIndexedDocMapping(mapper);
            mapper.AddMapping(IndexedJaltetroDocAttributes.IsCheckedout, "is_checkedout");
            mapper.AddMapping(IndexedJaltetroDocAttributes.CheckoutUserId, "checkout_user_id");
        }
        #endregion

        /// <summary>
        /// The logger name is the string given here and does not follow this class's own name.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_6"));
        private Logger m_logger;
    }
}
