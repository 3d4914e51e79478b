using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for ListEntity version 1.8.
	/// </summary>
	public class DAListSchema_1_8 : DAListSchema_1_7
	{
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.8.
		/// </summary>
		/// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_8(DbStorage storage) : this(new Version(1, 8), storage)
		{ }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_8(Version version, DbStorage storage) : base(version, storage)
		{ }

		/// <summary>
		/// Logger.
		/// </summary>
		private Logger Log
		{
			// The logger is created lazily on first use and cached in m_logger afterwards.
			get
			{
				if (m_logger == null)
				{
					// The name string has to match this class, or log entries will be filed under
					// another version.
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_8");
				}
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
			// Adds only the 1.8 script. Mappings from 1.7 come through inheritance, not through
			// this query.
			return Storage.CreateQueryBuilder() + ListSchemaRes_1_8.tables;
		}

		/// <summary>
		/// Build the ClassificationItem AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected override void BuildClassificationItemMapping(StorageAttributesMapper mapper)
		{
			// Calling the base first keeps all the earlier item columns mapped. Dropping it would
			// leave only "color".
			base.BuildClassificationItemMapping(mapper);
			mapper.AddMapping(ClassificationItemAttributes.Color, "color");
		}
	}
}
