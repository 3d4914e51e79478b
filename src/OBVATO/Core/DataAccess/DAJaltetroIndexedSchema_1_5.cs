using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for IndexedJaltetroDocEntity, version 1.5.
	/// </summary>
	public class DAJaltetroIndexedSchema_1_5 : DAJaltetroIndexedSchema_1_4
	{
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.5.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAJaltetroIndexedSchema_1_5(DbStorage storage) : this(new Version(1, 5), storage)
		{ }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAJaltetroIndexedSchema_1_5(Version version, DbStorage storage) : base(version, storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The lazy logger is named under a DocGenerator path, unlike the other schemas'
            // loggers.
            get {
              if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAJaltetroIndexedSchema_1_5");
              return m_logger;
            }
        }
        private Logger m_logger;

		/// <summary>
		/// Create build query.
		/// </summary>
		/// <returns>Returns the created build query.</returns>
		protected override QueryBuilder BuildCreateQuery()
		{
			// Adds only the indexed-document script for 1.5.
			return Storage.CreateQueryBuilder() + JaltetroIndexedSchemaRes_1_5.tables;
		}

		/// <summary>
		/// Build IndexedDoc AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected override void BuildIndexedDocMapping(StorageAttributesMapper mapper)
		{
			// Base mappings from 1.4 and earlier come first. The vdr_id column then has to exist
			// in the 1.5 table script.
			base.BuildIndexedDocMapping(mapper);
			mapper.AddMapping(IndexedJaltetroDocAttributes.VDRId, "vdr_id");
		}
	}
}
