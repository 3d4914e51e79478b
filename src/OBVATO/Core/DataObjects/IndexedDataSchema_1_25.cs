/*
 * Schema version following IndexedDataSchema_1_24 and depending on MatterSchema_1_11. Its
 * migration runs the indexed-client fix and then the indexed-supplier fix in a migration-mode
 * context built over the given storage, as the update user. The first non-success Status is
 * returned at once, so a failed client fix means the supplier fix never runs.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class IndexedDataSchema_1_25 : Schema
    {
        public const string c_name = C.indexed_data;   // Schema name

        Logger m_logger;

        /// <summary>Constructor</summary>
        public IndexedDataSchema_1_25()
            : base(C.indexed_data)
        {
            // References
            AddParent("IndexedDataSchema_1_24");
            AddDependency("MatterSchema_1_11");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAIndexedDataSchema_1_25(storage);
        }

        /// <summary>
        /// base.Migrate is not called here; only the two fixes run, each given the caller's
        /// progress object.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var result = Status.Success;

            using (LoggerHelper.CreateMethodLogger(Log, nameof(Migrate)))
            {
                var context = new Context();
                context.Storage = storage;
                context.CurrentUserCode = C.Code_jcupdate;
                context.Mode = ContextMode.Migration;

                result = BTClient.FixIndexedClients(context, progress);
                if (result != Status.Success)
                    return result;

                result = BTSupplier.FixIndexedSuppliers(context, progress);
                if (result != Status.Success)
                    return result;
            }

            // Success only when both fixes returned Success.
            return result;
        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedDataSchema_1_25")); }
        }
        #endregion

    }
}
