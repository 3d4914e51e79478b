/*
 * Defines version 1.6 of the core login schema over 1.5. It changes no mapping and contributes
 * only the 1.6 data fragment.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_6 : DACoreLoginSchema_1_5
    {
        public DACoreLoginSchema_1_6(DbStorage storage) : this(storage, new Version(1, 6)) { }
        public DACoreLoginSchema_1_6(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {            
            // Just the 1.6 data fragment; no stored procedures and no earlier fragments are
            // included.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CoreLoginSchemaRes_1_6.data;
            return result;
        }

        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Created on first access, cached in m_logger, and named after this class.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_6");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
