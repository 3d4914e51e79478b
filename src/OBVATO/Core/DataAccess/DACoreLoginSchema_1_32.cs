/*
 * Schema version 1.32 keeps all inherited mappings and sets its create query to only this
 * version's data resource text.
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
    public class DACoreLoginSchema_1_32 : DACoreLoginSchema_1_31
    {
        /// <summary>
        /// Passes version 1.32 up the chain; a subclass calls the second constructor with its own
        /// version.
        /// </summary>
        public DACoreLoginSchema_1_32(DbStorage storage) : this(storage, new Version(1, 32))
        {
        }

        public DACoreLoginSchema_1_32(DbStorage storage, Version version) : base(storage, version)
        {
        }

        /// <summary>
        /// No base call here, so earlier versions' text does not appear in the 1.32 create query.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += CoreLoginSchemaRes_1_32.data;

            return queryBuilder;
        }

        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_32");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
