/*
 * Schema version following IndexedDataSchema_1_26 and depending on BusinessSchema_1_18. Its
 * migration runs the corporation-info fix in a migration-mode context over the given storage, as
 * the update user.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class IndexedDataSchema_1_27 : Schema
    {
        public const string c_name = C.indexed_data;   // Schema name

        Logger m_logger;

        /// <summary>Constructor</summary>
        public IndexedDataSchema_1_27()
            : base(C.indexed_data)
        {
            // References
            AddParent("IndexedDataSchema_1_26");
            AddDependency("BusinessSchema_1_18");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_27(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var result = Status.Success;
            // The context is built before the logging scope and carries the update user code and
            // migration mode the fix runs under.
            var context = new Context { Storage = storage, CurrentUserCode = C.Code_jcupdate, Mode = ContextMode.Migration };

            using (LoggerHelper.CreateMethodLogger(Log, nameof(Migrate)))
            {
                // The fix's Status is returned unchanged, and base.Migrate is not called.
                result = BTCorpo.FixIndexedCorporationInfos(context, progress);
            }

            return result;
        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_27")); }
        }
        #endregion

    }
}
