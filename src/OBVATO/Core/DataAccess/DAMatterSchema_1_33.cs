using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess {
	/// <summary>
	/// Data Access Schema for MatterEntity, version 1.33.
	/// </summary>
	public class DAMatterSchema_1_33 : DAMatterSchema_1_32 {
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.33.
		/// </summary>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_33(DbStorage storage) : this(storage, new Version(1, 33))
        { }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="storage">The DbStorage.</param>
		public DAMatterSchema_1_33(DbStorage storage, Version version) : base(storage, version)
		{ }

		/// <summary>
		/// Build Matter AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected override void BuildMatterMapping(StorageAttributesMapper mapper) {
			// The earlier matter columns come first. The attribute RestrictedFeatureSystemIds is
			// stored in a column named "restrict_ids".
			base.BuildMatterMapping(mapper);
			mapper.AddMapping(MatterAttributes.RestrictedFeatureSystemIds, "restrict_ids");
		}

		/// <summary>
		/// The matter's authorized people (AuthorizedMatterActor) also keep whether an entry
		/// excludes its actor and whether the user entered it.
		/// </summary>
		protected override void BuildAuthorizedMatterActorMapping(StorageAttributesMapper mapper) {
			base.BuildAuthorizedMatterActorMapping(mapper);
			mapper.AddMapping(AuthorizedMatterUserAttributes.IsExclusion, "is_exclusion");
			mapper.AddMapping(AuthorizedMatterUserAttributes.IsUserDefined, "is_user_defined");
		}

		/// <summary>
		/// Create build query.
		/// </summary>
		/// <returns>Returns the created build query.</returns>
		protected override QueryBuilder BuildCreateQuery()
        {
			// Adds the 1.33 script with the restrict_ids column.
			return Storage.CreateQueryBuilder() + MatterSchemaRes_1_33.tables;
        }

		/// <summary>
		/// Logger.
		/// </summary>
		private Logger Log
		{
			// The lazy logger is named after this version.
			get
			{
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_33");
				return m_logger;
			}
		}
		private Logger m_logger;
	}
}
