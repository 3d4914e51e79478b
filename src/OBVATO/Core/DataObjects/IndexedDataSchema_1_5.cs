/*
 * Declares version 1.5 of the "indexed_data" schema, placed after IndexedDataSchema_1_4 and
 * depending on BusinessSchema_1_8 and EventSchema_1_3, with DAIndexedDataSchema_1_5 as its
 * data-access object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class IndexedDataSchema_1_5 : Schema
    {
        public const string c_name = "indexed_data";

        private Logger m_logger;

        public IndexedDataSchema_1_5() : base(c_name)
        {
            AddParent("IndexedDataSchema_1_4");
            AddDependency("BusinessSchema_1_8");
			AddDependency("EventSchema_1_3");
		}

        internal override DASchema GetDataAccessInstance(Storage.DbStorage storage)
        {
            return new DAIndexedDataSchema_1_5(storage);
        }

		private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_5"));
    }
}
