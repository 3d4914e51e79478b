using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Each DataObjects schema update class has a specific version linked to that model. The increment consists
    /// of an incrementation of the revision number. 
    /// </summary>
    public sealed class LedgerSchema_1_1 : Schema
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LedgerSchema_1_1()
            : base("ledger")
        {
            // First revision after 1.0; IndexedDataSchema_1_18 depends on it.
            AddParent("LedgerSchema_1_0");
        }

        /// <summary>
        /// OVERRIDE -
        /// Get the Data Access instance of this schema version
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_1(storage);
        }

        /// <summary>
        /// OVERRIDE -
        /// Data migration procedures to reach this schema version
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // This base status is replaced by the sequence save below without being checked.
            var status = base.Migrate(storage, progress);

            var context = new Context { Storage = storage, CurrentUserCode = "jctest", Mode = ContextMode.Migration };

            //SequenceDef
            status = new SequenceDef(context)
            {
                Name = "SequenceGLTrust",
                IncrementValue = 1, //par défaut: la saisie de chaque transaction incrémente de 1
                InitialValue = 1
            }.Save();
            // The sequence must be saved before the number expression, because the expression
            // refers to it by name.
            if (status != Status.Success)
                return status;

            //Numexpression
            status = new NumberExpression(context)
            {
                Name = "GLTrust",
                ObjectClassId = ClassIds.Get(typeof(SubLedgerTransaction)),
                Expression = "FI{SequenceGLTrust}",
                Comment = "Numérotation des transaction fideicommis au journal général basée sur la séquence «SequenceGLTrust»"
            }.Save();

            // The number expression save status is what this method returns.
            return status;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_1");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
