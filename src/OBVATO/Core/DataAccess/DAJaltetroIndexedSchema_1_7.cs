using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// DAJaltetroIndexedSchema_1_7
    /// </summary>
    public class DAJaltetroIndexedSchema_1_7 : DAJaltetroIndexedSchema_1_6
    {
        /// <summary>
        /// DAJaltetroIndexedSchema_1_7
        /// </summary>
        /// <param name="storage">The storage</param>
        public DAJaltetroIndexedSchema_1_7(DbStorage storage) : this(new Version(1, 7), storage)
        {
        }

        /// <summary>
        /// DAJaltetroIndexedSchema_1_7
        /// </summary>
        /// <param name="version">The version</param>
        /// <param name="storage">The storage</param>
        /// <returns>DAJaltetroIndexedSchema_1_7</returns>
        public DAJaltetroIndexedSchema_1_7(Version version, DbStorage storage) : base(version, storage)
        {
            // The message table is first registered at 1.7. Later versions extend its mapping by
            // overriding BuildIndexedJaltetroDocMsgMapping rather than registering it again.
            RegisterTable(IndexedJaltetroEntity.JaltetroDocMsg, "indexed_data.gdedocmsg", BuildIndexedJaltetroDocMsgMapping);
        }

        #region Protected methods

        /// <summary>
        /// BuildCreateQuery
        /// </summary>
        /// <returns>QueryBuilder</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the 1.7 table script is emitted here.
            return this.Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_7.tables;
        }

        /// <summary>
        /// Defines the data access attributes used for each table.
        /// </summary>
        /// <param name="mapper">The mapper</param>
        protected virtual void BuildIndexedJaltetroDocMsgMapping(StorageAttributesMapper mapper)
        {
            // This is the base mapping for the message table. Overrides in later versions should
            // call it first and then append their own columns.
            mapper.AddMapping(StandardAttributes.Id, "id");
            mapper.AddMapping(IndexedJaltetroDocMsgAttributes.Sender, "sender");
            mapper.AddMapping(IndexedJaltetroDocMsgAttributes.ToRecipients, "torecipients");
            mapper.AddMapping(IndexedJaltetroDocMsgAttributes.CcRecipients, "ccrecipients");
            mapper.AddMapping(IndexedJaltetroDocMsgAttributes.SentOn, "sent_on");
            mapper.AddMapping(IndexedJaltetroDocMsgAttributes.Subject, "subject");
        }
        #endregion

        /// <summary>
        /// The logger name is the string given here and does not follow this class's own name.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_6"));
        private Logger m_logger;
    }
}
