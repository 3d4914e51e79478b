/*
 * Defines version 1.11 of the core login schema over 1.10. Its create query carries only the 1.11
 * stored procedure fragment. It also overrides the user login mapping, adding num_tries and
 * next_try after the inherited columns.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_11 : DACoreLoginSchema_1_10
    {
        public DACoreLoginSchema_1_11(DbStorage storage) : this(storage, new Version(1, 11)) { }
        public DACoreLoginSchema_1_11(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {            
            // Starts from a fresh builder, so the 1.10 table and permission fragments are not part
            // of this query.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CoreLoginSchemaRes_1_11.store_proc;
            return result;
        }

        protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
        {
            // Runs the whole inherited chain of user login mappings, including the 1.10 override,
            // before adding its own two columns.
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
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_11");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
