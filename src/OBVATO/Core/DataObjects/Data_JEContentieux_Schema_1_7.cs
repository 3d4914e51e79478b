/*
 * Version 1_7 of "data_je_contentieux", with version 1_6 as parent, only supplies its data-access
 * object and a logger created on first use.
 */
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects.Extra_Tables.Common;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_7 : Schema
    {
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_7()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_6");
        }

        #region Methods

        /// <see cref="Schema"/>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_7(storage);
        }

        #endregion

        private Logger Log
        {
            // Caches the logger after the first read, under this class's full name.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_7")); }
        }
    }
}
