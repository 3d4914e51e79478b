/*
 * Registers version 1.2 of the import_export schema. It names ImportExportSchema_1_1 as its parent
 * and supplies a DAImportExportSchema_1_2 on the given storage as its data-access object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities.Logging;


namespace OBVATO.ImportExport.DataObjects
{
    public sealed class ImportExportSchema_1_2 : Schema
    {
        #region Constants
        public const string c_name = "import_export";
        #endregion

        #region Constructors
        public ImportExportSchema_1_2() :
            base(c_name)
        {
            // The parent is named as a string matching the 1.1 class name, which makes 1.2 the
            // next link in the version chain.
            this.AddParent("ImportExportSchema_1_1");
        }
        #endregion

        #region Schema Implementation
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns a new data-access object for each call, built on the given storage.
            return new DAImportExportSchema_1_2(storage);
        }
        #endregion

        #region Private
        /// <summary>
        /// Looked up on first use and then cached.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ImportExportSchema_1_2");
                return m_logger;
            }
        }

        private Logger m_logger;
        #endregion
    }
}
