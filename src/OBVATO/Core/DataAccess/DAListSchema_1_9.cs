using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for ListEntity version 1.9.
	/// </summary>
	public class DAListSchema_1_9 : DAListSchema_1_8
	{
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.9.
		/// </summary>
		/// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_9(DbStorage storage) : this(new Version(1, 9), storage)
		{ }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_9(Version version, DbStorage storage) : base(version, storage)
		{ }

		/// <summary>
		/// Logger.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					// The logger is looked up by this version's name and stored after the first
					// call.
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_9");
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
			// The create query carries the 1.9 script alone and does not repeat older ones.
			return Storage.CreateQueryBuilder() + ListSchemaRes_1_9.tables;
		}

		/// <summary>
		/// Build the ClassificationDef AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected override void BuildClassificationDefMapping(StorageAttributesMapper mapper)
		{
			// The base definition mappings are kept. "metadata" is then added, and later versions
			// build on top of this.
			base.BuildClassificationDefMapping(mapper);
			mapper.AddMapping(ClassificationDefAttributes.MetaData, "metadata");
		}
	}
}
