/*
 * Defines version 1.14 of the core login schema over 1.13. Its create query adds the 1.14 table
 * and data fragments. The user login mapping gains a restriction column on top of all inherited
 * columns.
 */
using System;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Diagnostics;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_14 : DACoreLoginSchema_1_13
    {
        public DACoreLoginSchema_1_14(DbStorage storage) : this(storage, new Version(1, 14)) { }
        public DACoreLoginSchema_1_14(DbStorage storage, Version version) : base(storage, version) { }

        protected override QueryBuilder BuildCreateQuery()
        {            
            // The table fragment comes before the data fragment, so the data statements follow
            // this version's table changes.
            QueryBuilder result = Storage.CreateQueryBuilder()
                                  + CoreLoginSchemaRes_1_14.tables
                                  + CoreLoginSchemaRes_1_14.data;
            return result;
        }

        protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
        {
            // Calling base first keeps num_tries, next_try and all older user login columns mapped
            // before restriction is added.
            base.BuildUserLoginDataMapping(mapper);
            mapper.AddMapping(UserLoginAttributes.Restriction, "restriction");
        }

        #region -- Log --
        private Logger m_logger = null;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_14");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
