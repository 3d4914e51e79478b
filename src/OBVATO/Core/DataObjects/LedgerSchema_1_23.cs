/*
 * Ledger schema step after LedgerSchema_1_22 that, once the base migration has run, creates a
 * numbering sequence and a number expression for sub-ledger transactions. The sequence is saved
 * first because the expression names it inside its braces. A failed sequence save is returned at
 * once; otherwise the expression's save status is the result.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Classes;
using OBVATO.Utilities.Logging;
using System.Reflection;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for Ledger; public for unit test.
    /// </summary>
    public sealed class LedgerSchema_1_23 : Schema
    {
        /// <summary>
        /// Initializes the schema.
        /// </summary>
        public LedgerSchema_1_23()
            : base("ledger")
        { AddParent("LedgerSchema_1_22"); }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DALedgerSchema_1_23(storage); }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The base migration's status is kept only until the sequence save below replaces it.
            Status ret = base.Migrate(storage, progress);

            // Both saved objects share this context, which carries the storage, a fixed user code
            // and migration mode.
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // Counter starting at 100 and stepping by 1, attached to the master info bureau.
            SequenceDef trustSequence = new SequenceDef(context)
            {
                Name = "SequenceFideicommis",
                IncrementValue = 1,
                InitialValue = 100,
                InfoBureauRef = BTInfoBureau.GetMasterInfoBureau(context),
            };
            ret = trustSequence.Save();
            if (ret != Status.Ok)
                return ret;

            var numberExpression = new NumberExpression(context)
            {
                Name = "Fideicommis",
                ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
                Expression = "{SequenceFideicommis:5}",
                Comment = "Numérotation des factures sur 5 chiffres basée sur la séquence «SequenceFideicommis»",
            };
            ret = numberExpression.Save();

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
