using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Data Access Schema for ListEntity version 1.10.
	/// </summary>
	public class DAListSchema_1_10 : DAListSchema_1_9
	{
		/// <summary>
		/// Constructor. Set <see cref="System.Version"/> to 1.10.
		/// </summary>
        /// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_10(DbStorage storage) : this(new Version(1, 10), storage)
		{ }

		/// <summary>
		/// Constructor. Set the <see cref="System.Version"/>.
		/// </summary>
		/// <param name="version">The version.</param>
        /// <param name="storage">The DbStorage.</param>
		public DAListSchema_1_10(Version version, DbStorage storage) : base(version, storage)
		{ }

        /// <summary>
        /// Logger.
        /// </summary>
        private Logger Log
        {
            // The logger is created on first read and then reused. Nothing shown reads it, so no
            // logger is created unless a caller reads it.
            get
            {
                // A null field means no logger has been fetched yet. This check is not locked, so
                // two threads may each fetch one, and the last write wins.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_10");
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
			// The builder holds only this version's 1.10 table script. Earlier versions supply
			// their own scripts through their own overrides.
			return Storage.CreateQueryBuilder() + ListSchemaRes_1_10.tables;
		}

		/// <summary>
		/// Build the ClassificationItem AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected override void BuildClassificationItemMapping(StorageAttributesMapper mapper)
		{
			// The base mappings must be added first so the item keeps every column from 1.9 and
			// earlier. This version only appends rank and default_rank.
			base.BuildClassificationItemMapping(mapper);
			mapper.AddMapping(ClassificationItemAttributes.Rank, "rank");
			mapper.AddMapping(ClassificationItemAttributes.IsDefaultRank, "default_rank");
		}

		/// <summary>
		/// Build the ClassificationDef AttributesMapper.
		/// </summary>
		/// <param name="mapper">The AttributesMapper to build.</param>
		protected override void BuildClassificationDefMapping(StorageAttributesMapper mapper)
		{
			// Calls the base first so metadata from 1.9 stays mapped. default_rank is then added
			// for the definition as well as the item.
			base.BuildClassificationDefMapping(mapper);
			mapper.AddMapping(ClassificationDefAttributes.IsDefaultRank, "default_rank");
		}
	}
}
