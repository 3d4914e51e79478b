/*
 * Sets up version 1.0 of the indexed core login schema on top of DAIndexedDataSchema. The
 * constructor registers indexed_data.user_session for IndexedCoreLoginEntity.UserSession with
 * BuildUserSessionMapping, and the create query joins three resource pieces.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.IndexedCoreLogin;

namespace OBVATO.Core.DataAccess
{
    internal class DAIndexedCoreLoginSchema_1_0 : DAIndexedDataSchema
    {
		/// <summary>
		/// Because c_name is static, it can be used in the base constructor call.
		/// </summary>
		public static string c_name = "indexed_data\\core_login";

        private Logger m_logger;

        public DAIndexedCoreLoginSchema_1_0(DbStorage storage)
            : this(new Version(1, 0), storage)
        {

        }

        public DAIndexedCoreLoginSchema_1_0(Version version, DbStorage storage)
            : base(typeof(IndexedCoreLoginEntity), c_name, version, storage)
        {
            // The mapping is passed as a delegate to a virtual method, so a subclass override is
            // the one bound here, even though registration runs in this constructor.
            RegisterTable(IndexedCoreLoginEntity.UserSession, "indexed_data.user_session", BuildUserSessionMapping);
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            // The pieces are appended in the order schema, stored procedures, then tables, so the
            // combined query carries them in that sequence.
            return Storage.CreateQueryBuilder()
                + IndexedCoreLoginSchemaRes_1_0.schema
                + IndexedCoreLoginSchemaRes_1_0.storedprocs
                + IndexedCoreLoginSchemaRes_1_0.tables;
        }
        
        protected virtual void BuildUserSessionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");

            mapper.AddMapping(StandardIndexedAttributes.SearchParts, "search_parts");
            mapper.AddMapping(StandardIndexedAttributes.SearchString, "search_string");

            mapper.AddMapping(IndexedUserSessionAttributes.UserId, "user_id");
            mapper.AddMapping(IndexedUserSessionAttributes.UserCode, "user_code");
            mapper.AddMapping(IndexedUserSessionAttributes.LoginTime, "login_time");
            mapper.AddMapping(IndexedUserSessionAttributes.LastTouch, "last_touch");
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedCoreLoginSchema_1_0");
                }
                return m_logger;
            }
        }

    }
}
