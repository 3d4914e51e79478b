/*
 * Declares the schema step named by DABusinessSchema3_1_0.c_name, with BusinessSchema_1_61 as its
 * parent, that returns a DABusinessSchema3_1_0 for a storage. Its Migrate sets up a migration
 * context but performs no work and reports Success.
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
using OBVATO.Core.MetaDataCreators;


namespace OBVATO.Core.DataObjects
{
    public sealed class BusinessSchema3_1_0 : Schema
    {
        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public BusinessSchema3_1_0() : base(DABusinessSchema3_1_0.c_name)
        {
            // The parent is BusinessSchema_1_61, not a step from the 2_1 series.
            AddParent("BusinessSchema_1_61");
        }
        #endregion

        #region Base Class Overrides
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema3_1_0(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The result is held as an int and cast back to Status on return; it is never changed,
            // so the method always returns Success.
            int result = (int)Status.Success;

            // The context is configured, but nothing in this method reads it afterwards.
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            return (Status)result;
        }
        
        #endregion

        #region Private Members - Log
        private Logger m_logger;
        private Logger Log
        {
            // Creates the logger on the first read and caches it.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessSchema3_1_0");
                }
                return m_logger;
            }
        }
        #endregion

    }
}
