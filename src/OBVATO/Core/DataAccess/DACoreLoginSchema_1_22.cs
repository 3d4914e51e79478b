/*
 * Defines the 1.22 step of the login schema chain. It swaps in the 1.22 create script and adds one
 * column mapping for user login data on top of the inherited mappings. The 1.23 step overrides the
 * script again but not the mapping, so 1.23 instances still get the extra column.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
    public class DACoreLoginSchema_1_22 : DACoreLoginSchema_1_21
    {
        //---------------------------------------------
        // private members
        //---------------------------------------------
        private Logger m_logger;

        //---------------------------------------------
        // constructor
        //---------------------------------------------
        #region public DACoreLoginSchema_1_22(DbStorage storage)
        public DACoreLoginSchema_1_22(DbStorage storage)
            : this(storage, new Version( 1, 22))
        {
        }
        #endregion

        #region public DACoreLoginSchema_1_22(DbStorage storage, Version version)
        /// <summary>
        /// Hands the version and storage to the 1.21 step unchanged. The one-argument form above
        /// fixes the version at 1.22.
        /// </summary>
        public DACoreLoginSchema_1_22(DbStorage storage, Version version)
            : base(storage, version)
        {
        }

        #endregion

        //---------------------------------------------
        // overriden protected members
        //---------------------------------------------
        #region override protected QueryBuilder BuildCreateQuery()
        protected override QueryBuilder BuildCreateQuery()
        {
            // Appends the tables member of the 1.22 resource, where the neighbouring steps use a
            // data member. The 1.21 script is not included.
            return Storage.CreateQueryBuilder() + DataAccess.Schema.CoreLogin.CoreLoginSchemaRes_1_22.tables;
        }

        #endregion

        #region protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
        /// <summary>
        /// Extends the mapping for user login attributes rather than rebuilding it.
        /// </summary>
        protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
        {
            // Runs first so that every earlier step's mappings are in the mapper before this
            // column is added.
            base.BuildUserLoginDataMapping(mapper);
            // RestrictionTimesheet is stored in the restriction_timesheet column. Any step that
            // overrides this method must call base to keep the mapping.
            mapper.AddMapping( UserLoginAttributes.RestrictionTimesheet, "restriction_timesheet");
        }
        #endregion

        //---------------------------------------------
        // private properties
        //---------------------------------------------
        #region private Logger Log {get;}
        private Logger Log
        {
            get
            {
                // Creates the logger lazily on first access and returns the cached one afterwards.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_22");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
