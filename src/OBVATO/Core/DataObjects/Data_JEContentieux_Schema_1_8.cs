/*
 * Version 1_8 of "data_je_contentieux" builds on version 1_7 and contributes only its data-access
 * object; it overrides no migration and keeps a named logger created lazily.
 */
using System.Linq.Expressions;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using AlphaFS = Alphaleonis.Win32.Filesystem;
using OBVATO.Core.DataObjects.Extra_Tables.JEContentieux;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Update;
using OBVATO.Core.Types;
using OBVATO.Core.Catalog;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.MV;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_8 : Schema
    {
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_8()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_7");
        }

        #region Methods

        /// <see cref="Schema"/>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Each version returns its own data-access class, here
            // DAData_JEContentieux_Schema_1_8.
            return new DAData_JEContentieux_Schema_1_8(storage);
        }

        #endregion

        private Logger Log
        {
            // The logger is created on the first read and cached in m_logger for later reads.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_8")); }
        }
    }
}
