/*
 * Schema version 1.29 changes nothing in the mappings and sets its create query to this version's
 * data resource text only.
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
    public class DACoreLoginSchema_1_29 : DACoreLoginSchema_1_28
    {
        /// <summary>
        /// Version 1.29 is handed up the chain; subclasses pass their own through the second
        /// constructor.
        /// </summary>
        public DACoreLoginSchema_1_29(DbStorage storage) : this(storage, new Version(1, 29))
        {
        }

        public DACoreLoginSchema_1_29(DbStorage storage, Version version) : base(storage, version)
        {
        }

        /// <summary>
        /// Base is skipped, so the create query of 1.29 holds no text from earlier versions.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += CoreLoginSchemaRes_1_29.data;

            return queryBuilder;
        }

        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_29");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
