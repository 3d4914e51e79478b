/*
 * Describes version 1.1 of the indexed core-login schema on top of 1.0. Its create query is the
 * 1.1 tables resource text, and its user-session mapping extends the 1.0 mapping with one app_name
 * column. The version-less constructor pins 1.1, while the two-argument one lets a later subclass
 * pass its own version down the chain.
 */
#region Using Directives

using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.DataAccess.Schema.IndexedCoreLogin;
using OBVATO.Utilities.Logging;

#endregion

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedCoreLoginSchema_1_1
        : DAIndexedCoreLoginSchema_1_0
    {
        #region Constructor

        public DAIndexedCoreLoginSchema_1_1(DbStorage storage)
            : this(new Version(1, 1), storage)
        {
        }

        public DAIndexedCoreLoginSchema_1_1(Version version, DbStorage storage)
            : base(version, storage)
        {
        }

        #endregion

        #region DAIndexedCoreLoginSchema

        protected override QueryBuilder BuildCreateQuery()
        {
            // The base override is not called, so only the 1.1 resource text is in the returned
            // builder.
            return Storage.CreateQueryBuilder() + IndexedCoreLoginSchemaRes_1_1.tables;
        }

        protected override void BuildUserSessionMapping(StorageAttributesMapper mapper)
        {
            base.BuildUserSessionMapping(mapper);
            mapper.AddMapping(
                IndexedUserSessionAttributes.AppName,
                "app_name"
                );
        }

        #endregion

        #region class private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedCoreLoginSchema_1_1");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        #endregion
    }
}
