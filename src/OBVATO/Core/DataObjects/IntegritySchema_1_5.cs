using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// DataObjects.IntegritySchema.
	/// </summary>
	public sealed class IntegritySchema_1_5 : Schema
	{
		/// <summary>
		/// Schema name.
		/// </summary>
		public const string c_name = "integrity";

		/// <summary>
		/// Class logger.
		/// </summary>
		private Logger m_logger;
		/// <summary>
		/// Creates a new instance of <see cref="IntegritySchema_1_5"/>.
		/// </summary>
		public IntegritySchema_1_5() : base(c_name)
		{
			// Upgrade step for the integrity schema with no data migration of its own; its
			// structure changes come from its data access class.
			AddParent("IntegritySchema_1_4");
		}

		/// <summary>
		/// Returns a schema data access instance.
		/// </summary>
		/// <param name="storage"></param>
		/// <returns></returns>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAIntegritySchema_1_5(storage);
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
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IntegritySchema_1_5");
				}
				return m_logger;
			}
		}
	}
}
