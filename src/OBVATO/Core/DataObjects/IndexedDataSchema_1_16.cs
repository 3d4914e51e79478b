using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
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
	public sealed class IndexedDataSchema_1_16 : Schema
	{
        /// <summary>
        /// Schema name constant; it must stay equal to the base name shared by every indexed_data
        /// version.
        /// </summary>
        public const string c_name = "indexed_data";

        /// <summary>
        /// Constructor.
        /// </summary>
        public IndexedDataSchema_1_16()
			: base("indexed_data")
		{
            AddParent("IndexedDataSchema_1_15");
            AddDependency("CorporateSchema_1_11");
        }

		/// <summary>
		/// OVERRIDE -
		/// Get the Data Access instance of this schema version
		/// </summary>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAIndexedDataSchema_1_16(storage);
		}

        /// <summary>
        /// A null entity passes through to the data-access layer unchanged. Nothing happens if that
        /// layer is not a DAIndexedDataSchema.
        /// </summary>
        internal void RemoveTableIndexes(DbStorage storage, IndexedDataEntity? entity = null)
        {
            DAIndexedDataSchema dataAccess = this.DataAccessInstance(storage) as DAIndexedDataSchema;
            if (dataAccess != null)
                dataAccess.RemoveTableIndexes(entity);
        }

        /// <summary>
        /// Counterpart of RemoveTableIndexes with the same null and type rules.
        /// </summary>
        internal void CreateTableIndexes(DbStorage storage, IndexedDataEntity? entity = null)
        {
            DAIndexedDataSchema dataAccess = this.DataAccessInstance(storage) as DAIndexedDataSchema;
            if (dataAccess != null)
                dataAccess.CreateTableIndexes(entity);
        }

        /// <summary>
        /// OVERRIDE -
        /// Data migration procedures to reach this schema version
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status returnStatus = Status.Success;

            using (Log.CreateMethodLogger("Migrate"))
            {
                var context = new Context { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

                // Fix indexed ShareCategory
                RemoveTableIndexes(storage);
                // Indexes are dropped before the share category repair and rebuilt after it, which
                // keeps the bulk rewrite off index maintenance. If the repair throws, the indexes
                // stay dropped.
                BTShareCategory.FixIndexedShareCategories(context, progress);
                CreateTableIndexes(storage);
            }
            // Always returns Success, because no status comes back from the repair call.
            return returnStatus;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_16");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
