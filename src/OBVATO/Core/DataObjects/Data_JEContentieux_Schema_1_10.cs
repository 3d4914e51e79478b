/*
 * Version 1_10 of the "data_je_contentieux" schema is declared on top of version 1_9. It supplies
 * only its matching data-access object, overrides no migration step, and keeps a lazily created
 * logger.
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
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Administration;
using OBVATO.Core.BusinessTools.MV;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_10 : Schema
    {
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_10()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_9");
        }

        #region Methods

        /// <see cref="Schema"/>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_10(storage);
        }

        #endregion

        private Logger Log
        {
            // The logger is created on the first read and cached in m_logger; its name is this
            // class's full name written as a string.
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_10")); }
        }
    }
}
