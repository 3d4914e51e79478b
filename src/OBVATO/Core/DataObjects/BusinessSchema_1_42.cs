/*
 * Declares the business schema step that follows BusinessSchema_1_41, supplying
 * DABusinessSchema_1_42 as its data-access counterpart without overriding Migrate.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	public sealed class BusinessSchema_1_42 : Schema
	{
		public const string c_name = "business";
		private Logger m_logger;

		public BusinessSchema_1_42() : base(BusinessSchema_1_42.c_name) { AddParent("BusinessSchema_1_41"); }

		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DABusinessSchema_1_42(storage);
		}

		private Logger Log => m_logger ?? (m_logger = Logger.GetLogger(typeof(BusinessSchema_1_42).FullName));
	}
}
