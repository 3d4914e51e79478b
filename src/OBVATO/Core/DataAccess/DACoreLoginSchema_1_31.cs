/*
 * Schema version 1.31 leaves the mappings of 1.30 as they are and builds its create query from
 * this version's data resource text alone.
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
    public class DACoreLoginSchema_1_31 : DACoreLoginSchema_1_30
    {
        /// <summary>
        /// Version 1.31 goes up the chain; subclasses pass theirs through the two-argument
        /// constructor.
        /// </summary>
        public DACoreLoginSchema_1_31(DbStorage storage) : this(storage, new Version(1, 31))
        {
        }

        public DACoreLoginSchema_1_31(DbStorage storage, Version version) : base(storage, version)
        {
        }

        /// <summary>
        /// The query is built fresh and base is not called, so only the 1.31 data text is included.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += CoreLoginSchemaRes_1_31.data;

            return queryBuilder;
        }

        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_31");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
