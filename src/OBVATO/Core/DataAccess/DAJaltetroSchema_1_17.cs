using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for JaltetroDocEntity, version 1.17.
	/// </summary>
	public class DAJaltetroSchema_1_17 : DAJaltetroSchema_1_16
    {
        /// <summary>
        /// Constructor. Set <see cref="System.Version"/> to 1.17.
        /// </summary>
        /// <param name="storage">The DbStorage.</param>
        public DAJaltetroSchema_1_17(DbStorage storage) : this(new Version(1, 17), storage)
        { }

        /// <summary>
        /// Constructor. Set the <see cref="System.Version"/>.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
        public DAJaltetroSchema_1_17(Version version, DbStorage storage) : base(version, storage)
        { }

        /// <summary>
        /// Create build query.
        /// </summary>
        /// <returns>Returns the created build query.</returns>
        protected override QueryBuilder BuildCreateQuery()
        {
            // The 1.17 document-table script is appended to a fresh builder from Storage.
            return Storage.CreateQueryBuilder() + JaltetroSchemaRes_1_17.tables;
        }

        /// <summary>
        /// Build JaltetroDoc AttributesMapper.
        /// </summary>
        /// <param name="mapper">The AttributesMapper to build.</param>
        protected override void BuildJaltetroDocMapping(StorageAttributesMapper mapper)
        {
            // Inherited document columns are mapped first. vdr_id is then added, the same column
            // name the indexed schema uses.
            base.BuildJaltetroDocMapping(mapper);
            mapper.AddMapping(JaltetroDocAttributes.VDRId, "vdr_id");
        }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is created on first access and cached. Nothing in this class reads it.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJaltetroSchema_1_17");
              return m_logger;
            }
        }
        private Logger m_logger;
	}
}
