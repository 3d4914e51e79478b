/*
 * Registers version 1.3 of the import_export schema. It names ImportExportSchema_1_2 as its parent
 * and supplies a DAImportExportSchema_1_3 on the given storage as its data-access object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities.Logging;


namespace OBVATO.ImportExport.DataObjects
{
    public sealed class ImportExportSchema_1_3 : Schema
    {
        #region Constants
        public const string c_name = "import_export";
        #endregion

        #region Constructors
        public ImportExportSchema_1_3() :
            base(c_name)
        {
            // Places 1.3 directly after 1.2 in the chain of versions that share the import_export
            // name.
            this.AddParent("ImportExportSchema_1_2");
        }
        #endregion

        #region Schema Implementation
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // A fresh data-access object is made on each call with the given storage.
            return new DAImportExportSchema_1_3(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ImportExportSchema_1_3");
                return m_logger;
            }
        }

        private Logger m_logger;
        #endregion
    }
}
