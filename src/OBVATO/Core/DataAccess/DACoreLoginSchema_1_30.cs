/*
 * Schema version 1.30 inherits every mapping of 1.29 and overrides only the create query, which
 * carries just the 1.30 data resource text.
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
    public class DACoreLoginSchema_1_30 : DACoreLoginSchema_1_29
    {
        /// <summary>
        /// Hands version 1.30 up the chain; the two-argument form lets a subclass pass its own.
        /// </summary>
        public DACoreLoginSchema_1_30(DbStorage storage) : this(storage, new Version(1, 30))
        {
        }

        public DACoreLoginSchema_1_30(DbStorage storage, Version version) : base(storage, version)
        {
        }

        /// <summary>
        /// As base is not called, no text from earlier versions is part of this query.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += CoreLoginSchemaRes_1_30.data;

            return queryBuilder;
        }

        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_30");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
