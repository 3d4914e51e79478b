using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.DedicatedCollections;
using OBVATO.Core.DataObjects.DedicatedObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Caching;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Upgrade step for the ledger schema with no data migration of its own; its structure changes
	/// come from its data access class.
	/// </summary>
	public sealed class LedgerSchema_1_21 : Schema
	{
		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="LedgerSchema_1_21"/>.
		/// </summary>
		public LedgerSchema_1_21() : base("ledger")
		{
			AddParent("LedgerSchema_1_20");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DALedgerSchema_1_21(storage);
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_21");
				}
				return m_logger;
			}
		}
	}
}
