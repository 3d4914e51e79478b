/*
 * Defines version 1.7 of the core login schema over 1.6. It adds no mapping and builds its create
 * query from the 1.7 stored procedure and data fragments.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_7 : DACoreLoginSchema_1_6
    {
        public DACoreLoginSchema_1_7(DbStorage storage) : this(storage, new Version(1, 7)) { }
        public DACoreLoginSchema_1_7(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {            
            // The stored procedures come before the data, and only this version's fragments are
            // included.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CoreLoginSchemaRes_1_7.storedprocs
                                  + CoreLoginSchemaRes_1_7.data;
            return result;
        }
        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Lazily created logger, separate from the base classes' private loggers, under this
        /// class's full name.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_7");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
