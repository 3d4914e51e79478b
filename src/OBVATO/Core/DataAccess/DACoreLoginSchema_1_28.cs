/*
 * Schema version 1.28 registers the user alias table in its constructor, with a mapping of id,
 * tracking columns, user name and user login id. Its create query is this version's table resource
 * text, and earlier user-login mappings are inherited unchanged.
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
    public class DACoreLoginSchema_1_28 : DACoreLoginSchema_1_27
    {
        public DACoreLoginSchema_1_28(DbStorage storage) : this(storage, new Version(1, 28))
        {
        }

        /// <summary>
        /// The alias table is registered during construction, so any instance of 1.28 or of a
        /// subclass has it in its table set.
        /// </summary>
        public DACoreLoginSchema_1_28(DbStorage storage, Version version) : base(storage, version)
        {
            // User Alias

            RegisterTable(CoreLoginEntity.UserAlias, "business.user_alias", BuildUserAliasMapping);
        }

        /// <summary>
        /// Passed as a method group, this virtual method is bound with virtual dispatch, so a
        /// subclass override is what the registration runs.
        /// </summary>
        protected virtual void BuildUserAliasMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(UserAliasAttributes.UserName,     "user_name");
            mapper.AddMapping(UserAliasAttributes.UserLoginId,  "user_login_id");
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += CoreLoginSchemaRes_1_28.tables;

            return queryBuilder;
        }

        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_28");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
