/*
 * Registers version 1.0 of the import_export schema. It declares a dependency on BaseSchema_1_2,
 * and when asked for data access it returns a new DAImportExportSchema_1_0 on the given storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities.Logging;


namespace OBVATO.ImportExport.DataObjects
{
    public sealed class ImportExportSchema_1_0 : Schema
    {
        #region Constants
        /// <summary>
        /// Every versioned import/export schema class in this group uses this same name.
        /// </summary>
        public const string c_name = "import_export";
        #endregion

        #region Constructors
        /// <summary>
        /// This version names no parent, only the dependency. Each later version instead names its
        /// predecessor through AddParent.
        /// </summary>
        public ImportExportSchema_1_0() :
            base(c_name)
        {
            this.AddDependency("BaseSchema_1_2");
        }
        #endregion

        #region Schema Implementation
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAImportExportSchema_1_0(storage);
        }
        #endregion

        #region Private
        /// <summary>
        /// Resolved on first use and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ImportExportSchema_1_0");
                return m_logger;
            }
        }

        private Logger m_logger;
        #endregion
    }
}
