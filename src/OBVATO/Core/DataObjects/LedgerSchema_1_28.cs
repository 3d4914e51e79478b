/*
 * Ledger schema step after LedgerSchema_1_27 that ensures a classification definition with the
 * AdjustmentTypes system id exists, adding no items and no class ids.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Classes;
using System.Reflection;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_28 : Schema
    {
        public LedgerSchema_1_28()
            : base("ledger")
        {
            AddParent("LedgerSchema_1_27");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_28(storage); }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Returned as is when the definition is created, so in that case the base migration's
            // status is the result.
            Status ret = base.Migrate(storage, progress);

            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            var names = new System.Collections.Generic.Dictionary<string, string>();
            names.Add("fr", "Types d'ajustements à l'encaissement");
            names.Add("en", "Adjustement types for payment");

            // A null result falls back to the definition with the French name; if none exists the
            // step returns NotFound, otherwise it is given the system id and its save status is
            // returned.
            var cDef = BTClassification.CreateClassificationDef(names, ClassificationSystemIds.AdjustmentTypes, null, context);
            if (cDef == null)
            {
                var t = BTClassification.GetClassificationDefByName(context, "Types d'ajustements à l'encaissement", true);
                if (t == null)
                    return Status.NotFound;

                t.SystemId = ClassificationSystemIds.AdjustmentTypes;
                ret = t.Save();                              
            }

            return ret;
        }
        Logger m_logger; 

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                { m_logger = OBVATO.Utilities.Logging.Logger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName); }
                return m_logger;
            }
        }
    }
}
