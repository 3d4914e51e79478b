/*
 * Declares a schema named "business" whose parent is BusinessSchema_1_44 and whose data-access
 * object for a given storage is a new DABusinessSchema_1_45; Log builds its logger on first use.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	public sealed class BusinessSchema_1_45 : Schema
	{
		public const string c_name = "business";
		private Logger m_logger;

		public BusinessSchema_1_45() : base(c_name)
		{
			AddParent(nameof(BusinessSchema_1_44));
		}

		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DABusinessSchema_1_45(storage);
		}

		private Logger Log
		{
			get 
			{
				if (this.m_logger == null)
				{
					m_logger = Logger.GetLogger(typeof(BusinessSchema_1_45).FullName);
				}
				return m_logger;
			}
		}
	}
}
