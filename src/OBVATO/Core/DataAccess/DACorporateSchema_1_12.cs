/*
 * Defines version 1.12 of the corporate schema over 1.11. It changes no mapping and contributes
 * only the 1.12 table fragment.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    internal class DACorporateSchema_1_12 : DACorporateSchema_1_11
    {
        public DACorporateSchema_1_12(DbStorage storage) : this(storage, new Version(1, 12)) { }
        public DACorporateSchema_1_12(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {
            // A fresh builder with the 1.12 table fragment alone; base.BuildCreateQuery is not
            // called.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CorporateSchemaRes_1_12.tables;
            return result;
        }

        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Lazily created logger, private to this class and named after it, so it is separate from
        /// the base classes' loggers.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_12");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
