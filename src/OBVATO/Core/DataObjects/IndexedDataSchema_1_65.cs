using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Caching;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Upgrade step for the indexed_data schema that resynchronises indexed matter custom data for
	/// every matter again.
	/// </summary>
	public sealed class IndexedDataSchema_1_65 : Schema
	{

		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="IndexedDataSchema_1_65"/>.
		/// </summary>
		public IndexedDataSchema_1_65() : base("indexed_data")
		{
			AddParent("IndexedDataSchema_1_64");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAIndexedDataSchema_1_65(storage);
		}
		/// <summary>
		/// Performs external migration to upgrade structure or data.
		/// </summary>
		/// <param name="storage">Database access</param>
		/// <param name="progress"></param>
		/// <returns></returns>
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{
			
				Context context = new Context { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };
				
                // Any status from the sync is not checked, so this step always reports success.
                OBVATO.Core.BusinessTools.BTIndexedMatterCustomData.SyncAllMatters(context);
               
		
					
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_65");
				}
				return m_logger;
			}
		}
	}
}
