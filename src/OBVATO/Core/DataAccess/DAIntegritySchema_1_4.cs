/*
 * Defines integrity schema version 1.4 over 1.3; its create query is the 1.4 foreign_key resource
 * text, and it adds no mappings.
 */
#region Using Directives

using OBVATO.Core.DataAccess.Schema.Integrity;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

#endregion

namespace OBVATO.Core.DataAccess
{
    public class DAIntegritySchema_1_4
        : DAIntegritySchema_1_3
    {
        #region Constructor

        /// <summary>
        /// Public entry point that fixes version 1.4; the versioned overload is internal, so code
        /// outside the assembly can build only this version.
        /// </summary>
        public DAIntegritySchema_1_4(DbStorage storage)
            : this(new Version(1, 4), storage)
        {
        }

        internal DAIntegritySchema_1_4(Version v, DbStorage storage)
            : base(v, storage)
        {
        }

        #endregion

        #region DAIntegritySchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // Only the foreign_key text is appended, with no tables text.
            return
                Storage.CreateQueryBuilder() +
                IntegritySchemaRes_1_4.foreign_key;
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIntegritySchema_1_4");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
