using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Caching;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Upgrade step for the indexed_data schema with no data migration of its own; it only names
	/// its predecessor.
	/// </summary>
	public sealed class IndexedDataSchema_1_53 : Schema
	{

		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="IndexedDataSchema_1_53"/>.
		/// </summary>
		public IndexedDataSchema_1_53() : base("indexed_data")
		{
			AddParent("IndexedDataSchema_1_52");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAIndexedDataSchema_1_53(storage);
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_53");
				}
				return m_logger;
			}
		}
	}
}
