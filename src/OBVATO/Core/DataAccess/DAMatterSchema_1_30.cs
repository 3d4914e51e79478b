using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for MatterEntity, version 1.30.
	/// </summary>
	public class DAMatterSchema_1_30 : DAMatterSchema_1_29
	{
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.30.
		/// </summary>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_30(DbStorage storage) : this(storage, new Version(1, 30))
		{ }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_30(DbStorage storage, Version version) : base(storage, version)
		{ }

		/// <summary>
		/// Create build query.
		/// </summary>
		/// <returns>Returns the created build query.</returns>
		protected override QueryBuilder BuildCreateQuery()
		{
			// Adds the 1.30 script, which has to hold previous_type_classification_id.
			return Storage.CreateQueryBuilder() + MatterSchemaRes_1_30.tables;
		}

		/// <summary>
		/// Build Matter AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected override void BuildMatterMapping(StorageAttributesMapper mapper)
		{
			// The base matter mapping is kept. The previous type classification id is then
			// appended.
			base.BuildMatterMapping(mapper);
			mapper.AddMapping(MatterAttributes.PreviousTypeClassificationId, "previous_type_classification_id");
		}

		/// <summary>
		/// Logger.
		/// </summary>
		private Logger Log
		{
			// The logger is created lazily and cached.
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_30");
				return m_logger;
			}
		}
		private Logger m_logger;
	}
}
