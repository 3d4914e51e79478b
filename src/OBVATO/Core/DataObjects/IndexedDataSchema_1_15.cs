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
	public sealed class IndexedDataSchema_1_15 : Schema
	{
        /// <summary>
        /// Schema name constant; it must stay equal to the base name shared by every indexed_data
        /// version.
        /// </summary>
        public const string c_name = "indexed_data";

        /// <summary>
        /// Constructor.
        /// </summary>
        public IndexedDataSchema_1_15()
			: base("indexed_data")
		{
            AddParent("IndexedDataSchema_1_14");
        }

		/// <summary>
		/// OVERRIDE -
		/// Get the Data Access instance of this schema version
		/// </summary>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			// The data-access class carries the structural changes for this version.
			return new DAIndexedDataSchema_1_15(storage);
		}

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_15");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
