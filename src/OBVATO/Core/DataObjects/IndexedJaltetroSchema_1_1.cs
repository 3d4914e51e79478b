using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Each DataObjects schema update class has a specific version linked to that model. The increment consists
	/// of an incrementation of the revision number. 
	/// </summary>
	public sealed class IndexedJaltetroSchema_1_1 : Schema
	{
        /// <summary>
        /// Schema name constant; it must match the name passed to the base constructor.
        /// </summary>
        public const string c_name = "JaltetroIndexed";

        /// <summary>
        /// Constructor.
        /// </summary>
        public IndexedJaltetroSchema_1_1()
			: base("JaltetroIndexed")
		{
            // This version has no parent, only a dependency; indexed data must be at 1.24 before
            // this schema is created.
            AddDependency("IndexedDataSchema_1_24");
        }

		/// <summary>
		/// OVERRIDE -
		/// Get the Data Access instance of this schema version
		/// </summary>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			// The data-access class creates the structures; there is no data migration.
			return new DAJaltetroIndexedSchema_1_1(storage);
		}

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroIndexedSchema_1_1");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
