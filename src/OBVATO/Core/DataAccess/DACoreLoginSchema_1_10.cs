/*
 * Defines version 1.10 of the core login schema over 1.9. Its create query joins the 1.10 table
 * fragment with a separate permission fragment. The user login mapping gains num_tries and
 * next_try columns on top of the inherited ones.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_10 : DACoreLoginSchema_1_9
    {
        public DACoreLoginSchema_1_10(DbStorage storage) : this(storage, new Version(1, 10)) { }
        /// <summary>
        /// Core login constructors take storage first and version second, the reverse of the
        /// business schema chain.
        /// </summary>
        public DACoreLoginSchema_1_10(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {            
            // The table fragment is appended before the permission fragment, and no earlier
            // version's query is included.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CoreLoginSchemaRes_1_10.table
                                  + CoreLoginSchemaRes_1_10.permissionToAddLater;
            return result;
        }

        protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
        {
            // The base mappings are added before the two new columns, so every earlier user login
            // column stays mapped.
            base.BuildUserLoginDataMapping(mapper);
            mapper.AddMapping(UserLoginAttributes.NumTries, "num_tries");
            mapper.AddMapping(UserLoginAttributes.NextTry, "next_try");
        }

        #region -- Log --
        private Logger m_logger = null;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_10");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
