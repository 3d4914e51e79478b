using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Caching;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Upgrade step for the indexed_data schema whose migration does nothing; any change comes from
	/// its data access class.
	/// </summary>
	public sealed class IndexedDataSchema_1_57 : Schema
	{
		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="IndexedDataSchema_1_57"/>.
		/// </summary>
		public IndexedDataSchema_1_57() : base("indexed_data")
		{
			AddParent("IndexedDataSchema_1_56");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAIndexedDataSchema_1_57(storage);
		}
		/// <summary>
		/// Performs external migration to upgrade structure or data.
		/// </summary>
		/// <param name="storage">Database access</param>
		/// <param name="progress"></param>
		/// <returns></returns>
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{
			// Nothing to migrate, so success is reported directly and the upgrade chain continues.
			return Status.Success;
		}
		/// <summary>
		/// Gets the class logger.
		/// </summary>
		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_57");
				}
				return m_logger;
			}
		}
	}
}
