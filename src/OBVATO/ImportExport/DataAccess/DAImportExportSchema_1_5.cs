/*
 * Data-access layer for version 1.5 of the import/export schema. It inherits everything from the
 * 1.4 layer and replaces only the creation query, which for this version is the resource text
 * ImportExportSchemaRes_1_5.functions added to a builder obtained from the storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.ImportExport.DataAccess.Schemas;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities.Logging;


namespace OBVATO.ImportExport.DataAccess
{
    public class DAImportExportSchema_1_5 : DAImportExportSchema_1_4
    {
        /// <summary>
        /// This constructor fixes the version at 1.5. The two-argument form lets a subclass, such
        /// as the 1.6 layer, pass its own version through.
        /// </summary>
        public DAImportExportSchema_1_5(DbStorage storage) : this(new Version(1, 5), storage) { }
        public DAImportExportSchema_1_5(Version version, DbStorage storage) : base(version, storage) { }

        /// <summary>
        /// The base implementation is not called, so the returned builder holds only the 1.5
        /// functions text and none of the earlier versions' queries.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();
            queryBuilder += ImportExportSchemaRes_1_5.functions;
            return queryBuilder;
        }
     
        #region Private
        /// <summary>
        /// Created on first access and then kept in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAImportExportSchema_1_5");
                return m_logger;
            }
        }

        private Logger m_logger;
        #endregion
    }
}
