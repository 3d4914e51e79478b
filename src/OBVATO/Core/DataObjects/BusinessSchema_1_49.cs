/*
 * Declares the "business" schema step with BusinessSchema_1_48 as its parent that returns a
 * DABusinessSchema_1_49 for a storage. Its Migrate builds a migration context but performs no
 * work, so it reports Success.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Dynamic;
using OBVATO.Core.Filter;
using OBVATO.Core.Permission;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Sql.Query;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Description of BusinessSchema_1_49.
    /// </summary>
    public sealed class BusinessSchema_1_49 : Schema
    {
        #region Public Constants Members

        /// <summary>
        /// Name of schema.
        /// </summary>
        public new const string c_name = "business";
        #endregion

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BusinessSchema_1_49()
            : base(c_name)
        {
            // Registers the previous step, BusinessSchema_1_48, as the parent.
            AddParent("BusinessSchema_1_48");
        }
        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // A new data-access object is created for each storage passed in.
            return new DABusinessSchema_1_49(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status status = Status.Success;


            // The context is configured as in the other steps but is not used before the method
            // returns.
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // status is never reassigned, so the result is always Success.
            return status;
        }
        #endregion

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            // The logger is created once on first use.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema_1_49");
                }
                return m_logger;
            }
        }
        #endregion
    }
}
