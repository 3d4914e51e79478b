/*
 * Declares document schema version 1.9, which adds check-out state to the inherited document
 * mapping and supplies the 1.9 table script.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAJaltetroSchema_1_9 : DAJaltetroSchema_1_8
    {
        #region Constructors
        public DAJaltetroSchema_1_9(DbStorage storage) : this(new Version(1, 9), storage) { }

        public DAJaltetroSchema_1_9(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// Does not call base; only the 1.9 script is combined with the fresh builder.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_9.tables;
        }
        /// <summary>
        /// Base runs first to keep the document columns from earlier versions. The three new
        /// columns record whether a document is checked out, when it was checked out, and the id of
        /// the user who checked it out.
        /// </summary>
        protected override void BuildJaltetroDocMapping(StorageAttributesMapper mapper)
        {
            base.BuildJaltetroDocMapping(mapper);
            mapper.AddMapping(JaltetroDocAttributes.IsCheckedout, "is_checkedout");
            mapper.AddMapping(JaltetroDocAttributes.CheckoutTime, "checkout_time");
            mapper.AddMapping(JaltetroDocAttributes.CheckoutUserId, "checkout_user_id");
        }
        #endregion protected methods

        #region Private fields and properties
        /// <summary>
        /// Created on first access and kept in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_9");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
