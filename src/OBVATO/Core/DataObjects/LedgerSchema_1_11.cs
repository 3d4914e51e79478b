using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_11 : Schema
    {
        #region Constructors
        public LedgerSchema_1_11()
                : base("ledger")
        {
            this.AddParent("LedgerSchema_1_10");
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gets an instance of the DataAccess for this schema.
        /// </summary>
        /// <param name="storage">The storage to use to get the instance.</param>
        /// <returns>An instance of the DataAccess</returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_11(storage);
        }

        /// <summary>
        /// Takes the necessary actions to upgrade the schema.
        /// </summary>
        /// <param name="storage">The storage in which to perform the upgrade.</param>
        /// <param name="progress">Used to report the progresss.</param>
        /// <returns>A Status indicating if the upgrade was successful.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var status = Status.Success;

            var context = new Context
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration,
            };

            var listOfLabelsForClientAccountId = Singleton<LocalizableStringManager>.Instance.GetStringList("accounting_integration_account", context);

            if (listOfLabelsForClientAccountId == null)
            {
                return status;
            }

            var label100 = listOfLabelsForClientAccountId.FirstOrDefault(x => x.SystemId == 100);

            var label101 = listOfLabelsForClientAccountId.FirstOrDefault(x => x.SystemId == 101);

            if (label100 != null)
            {
                label100["fr"] = "Banque par défaut pour le bordereau de dépôt";
                label100["en"] = "Bank deposits defaults for the deposit slip";
                status = label100.Save(context, "accounting_integration_account");
            }

            if (status == Status.Success && label101 != null)
            {
                label101["fr"] = "Banque par défaut pour les chèques émis";
                label101["en"] = "Banque par défaut pour les chèques émis";
                status = label101.Save(context, "accounting_integration_account");
            }

            return status;
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the Logger to be used by this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_11");
                }
                return this.m_logger;
            }
        }
        #endregion

        #region Private Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger m_logger;

        #endregion
    }
}
