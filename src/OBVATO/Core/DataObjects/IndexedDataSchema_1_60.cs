using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Caching;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Upgrade step for the indexed_data schema that copies the pricing mode onto invoiced indexed
	/// activities, with the activity indexes dropped and rebuilt around the copy.
	/// </summary>
	public sealed class IndexedDataSchema_1_60 : Schema
	{
		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="IndexedDataSchema_1_60"/>.
		/// </summary>
		public IndexedDataSchema_1_60() : base("indexed_data")
		{
			AddParent("IndexedDataSchema_1_59");
			// The update reads event.activity.pricing_mode_system_id, so the event schema step
			// must have run before this one.
			AddDependency("EventSchema_1_32");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAIndexedDataSchema_1_60(storage);
		}
		
		/// <summary>
		/// Performs external migration to upgrade structure or data.
		/// </summary>
		/// <param name="storage">Database access</param>
		/// <param name="progress"></param>
		/// <returns></returns>
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{
			Context context = new Context();
			context.Storage = storage;
			context.CurrentUserCode = "jcupdate";
			context.Mode = ContextMode.Migration;
			return context.Storage.Transaction(() =>
			{
				// Indexes are dropped first so the bulk update does not maintain them row by row;
				// a failed drop returns its status and the transaction runs no further.
				Status status = BTActivity.DeleteActivityIndexes(context);
				if (Status.Success != status)
				{
					return status;				
				}
				var cmd = context.Storage.CreateCommand();
				// Only rows with an invoice are touched; a row with no matching event activity
				// gets a null pricing mode from the subquery.
				cmd.CommandText = @"UPDATE indexed_data.activity set pricing_mode_system_id = (select pricing_mode_system_id from event.activity a where a.id = activity.id) where invoice_id is not null;";
				cmd.ExecuteNonQuery();
				// The rebuild status is the result of the whole transaction, so a failed rebuild
				// is reported even though the update already ran.
				status = BTActivity.CreateActivityIndexes(context);
				return status;
			}, false, false);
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_60");
				}
				return m_logger;
			}
		}
	}
}
