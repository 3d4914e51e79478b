/*
 * Schema version 1.24 for the login data: its create query holds this version's table and data
 * resource text, and the user-login mapping gains one column on top of the parent's mappings.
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
    public class DACoreLoginSchema_1_24 : DACoreLoginSchema_1_23
    {
        public DACoreLoginSchema_1_24(DbStorage storage) : this(storage, new Version(1, 24))
        {
        }

        /// <summary>
        /// Subclasses call this form with their own version, so an instance carries the version of
        /// its most-derived class.
        /// </summary>
        public DACoreLoginSchema_1_24(DbStorage storage, Version version) : base(storage, version)
        {
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            // Table text is added before data text so the table statements come first in the built
            // query.
            queryBuilder += CoreLoginSchemaRes_1_24.tables;
            queryBuilder += CoreLoginSchemaRes_1_24.data;

            return queryBuilder;
        }

        #region Schema building

        protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
        {
            // Calling base first keeps every earlier user-login column mapping before this one is
            // added.
            base.BuildUserLoginDataMapping(mapper);

            mapper.AddMapping(UserLoginAttributes.ExternalValidation, "external_validation");
        }

        #endregion
        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_24");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
