/*
 * Schema version 1.26 keeps the inherited mappings as they are and overrides only the create
 * query, filling it with this version's data resource text alone.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Services;
using OBVATO.Core.Storage;
using OBVATO.Core.Utils;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_26 : DACoreLoginSchema_1_25
    {
        /// <summary>
        /// Passes version 1.26 up the chain; a subclass uses the two-argument form to pass its own
        /// version instead.
        /// </summary>
        public DACoreLoginSchema_1_26(DbStorage storage) : this(storage, new Version(1, 26))
        {
        }

        public DACoreLoginSchema_1_26(DbStorage storage, Version version) : base(storage, version)
        {
        }

        /// <summary>
        /// Without a base call, the query holds nothing but the 1.26 data text.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += CoreLoginSchemaRes_1_26.data;

            return queryBuilder;
        }

        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_26");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
