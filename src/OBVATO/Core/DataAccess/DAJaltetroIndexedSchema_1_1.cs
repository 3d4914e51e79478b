/*
 * Declares version 1.1 of the indexed document schema. It supplies the 1.1 table script and adds a
 * virtual type column to the document mapping, while the index queries stay empty as inherited
 * from 1.0.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAJaltetroIndexedSchema_1_1 : DAJaltetroIndexedSchema_1_0
    {
        #region Constructors
        public DAJaltetroIndexedSchema_1_1(DbStorage storage) : this(new Version(1, 1), storage) { }
        public DAJaltetroIndexedSchema_1_1(Version version, DbStorage storage) : base(version, storage) { }
        #endregion Constructors

        #region Protected methods
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_1.tables;
        }
        /// <summary>
        /// Base runs first, so virtual_type comes after the 1.0 columns, which end with
        /// class_item_ids.
        /// </summary>
        protected override void BuildIndexedDocMapping(StorageAttributesMapper mapper)
        {
            base.BuildIndexedDocMapping(mapper);
            mapper.AddMapping(IndexedJaltetroDocAttributes.VirtualType, "virtual_type");
        }
        #endregion Protected methods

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
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_1");
                }

                return m_logger;
            }
        }
        #endregion Private fields and properties

        private Logger m_logger;
    }
}
