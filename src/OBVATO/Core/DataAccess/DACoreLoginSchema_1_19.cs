/*
 * Defines version 1.19 of the core login schema over 1.18. It leaves every mapping as inherited
 * and contributes only the 1.19 data fragment.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_19 : DACoreLoginSchema_1_18
    {
        public DACoreLoginSchema_1_19(DbStorage storage) : this(storage, new Version(1, 19)) { }
        public DACoreLoginSchema_1_19(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {            
            // Only the 1.19 data fragment is included; base.BuildCreateQuery is not called.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CoreLoginSchemaRes_1_19.data;
            return result;
        }
        #region -- Log --
        private Logger m_logger = null;
        /// <summary>
        /// Created on first read and then reused. Being private, it stays separate from the loggers
        /// of the base classes.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_19");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
