/*
 * Declares version 1.8 of the "business" schema, placed after BusinessSchema_1_7, with
 * DABusinessSchema_1_8 as its data-access object for a given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class BusinessSchema_1_8 : Schema
    {
        public const string c_name = "business";

        private Logger m_logger;

        public BusinessSchema_1_8() : base(c_name)
        {
            AddParent("BusinessSchema_1_7");
        }

        internal override DASchema GetDataAccessInstance(Storage.DbStorage storage)
        {
            return new DABusinessSchema_1_8(storage);
        }

		/// <summary>
		/// The logger is created on first access and reused afterwards.
		/// </summary>
		private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_8"));
    }
}
