/*
 * Schema version 1.27 uses this version's table resource text as its whole create query. It also
 * maps the restriction employee attribute of user logins to its column, on top of the mappings of
 * 1.26.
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
    public class DACoreLoginSchema_1_27 : DACoreLoginSchema_1_26
    {
        /// <summary>
        /// Passes version 1.27 up; subclasses use the two-argument form instead.
        /// </summary>
        public DACoreLoginSchema_1_27(DbStorage storage) : this(storage, new Version(1, 27))
        {
        }

        public DACoreLoginSchema_1_27(DbStorage storage, Version version) : base(storage, version)
        {
        }

        /// <summary>
        /// Only the table text of this version is returned; there is no data text and nothing from
        /// base.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            QueryBuilder queryBuilder = Storage.CreateQueryBuilder();

            queryBuilder += CoreLoginSchemaRes_1_27.tables;

            return queryBuilder;
        }

        #region Schema building

        protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
        {
            // Base runs first so the columns mapped by 1.24 and earlier stay in place before
            // restriction_employee is added.
            base.BuildUserLoginDataMapping(mapper);
            mapper.AddMapping(UserLoginAttributes.RestrictionEmployee, "restriction_employee");
        }

        #endregion

        #region Helper methods

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_27");

                return m_logger;
            }
        }

        #endregion

        #region Private members

        Logger m_logger = null;

        #endregion
    }
}
