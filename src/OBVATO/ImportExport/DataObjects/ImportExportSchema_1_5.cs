/*
 * Registers version 1.5 of the import_export schema. It names ImportExportSchema_1_4 as its parent
 * and supplies a DAImportExportSchema_1_5 on the given storage as its data-access object.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities.Logging;


namespace OBVATO.ImportExport.DataObjects
{
    public sealed class ImportExportSchema_1_5 : Schema
    {
        #region Constants
        public const string c_name = "import_export";
        #endregion

        #region Constructors
        public ImportExportSchema_1_5() :
            base(c_name)
        {
            // Places 1.5 directly after 1.4 in the chain of versions.
            this.AddParent("ImportExportSchema_1_4");
        }
        #endregion

        #region Schema Implementation
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // DAImportExportSchema_1_5 derives from the 1.4 layer and only overrides the creation
            // query, so that query holds the 1.5 functions resource.
            return new DAImportExportSchema_1_5(storage);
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ImportExportSchema_1_5");
                return m_logger;
            }
        }

        private Logger m_logger;
        #endregion
    }
}
