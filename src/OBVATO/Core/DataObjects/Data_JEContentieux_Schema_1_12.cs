/*
 * Declares a data_je_contentieux schema step that follows step 1_11 and supplies its own data
 * access object, leaving migration to the base Schema.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    // [03.11.02 - 2021-07-19]
    public sealed class Data_JEContentieux_Schema_1_12 : Schema
    {
        /// <summary>
        /// This step only adds its data access layer and has no migration logic of its own.
        /// </summary>
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_12() : base("data_je_contentieux")
        {
            // Naming 1_11 as parent places this step directly after it in the chain.
            AddParent("Data_JEContentieux_Schema_1_11");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_12(storage);
        }

        private Logger Log
        {
            get
            {
                // The logger is fetched on first access and cached in m_logger for later calls.
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_12"));
            }
        }
    }
}
