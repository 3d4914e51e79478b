using System.Linq;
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
    public sealed class LedgerSchema_1_4 : Schema
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LedgerSchema_1_4()
            : base("ledger")
        {
            AddParent("LedgerSchema_1_3");
        }

        /// <summary>
        /// OVERRIDE -
        /// Get the Data Access instance of this schema version
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_4(storage);
        }

        /// <summary>
        /// OVERRIDE -
        /// Data migration procedures to reach this schema version
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The base status is overwritten by the tax saves and returned only when no tax is
            // processed.
            var status = base.Migrate(storage, progress);

            var context = new Context { Storage = storage, CurrentUserCode = "jctest", Mode = ContextMode.Migration };

            var taxes = new TaxCollection(context);
            // Load returns 0 here when it succeeds; any other value skips the tax update. GST
            // taxes are excluded.
            if (taxes.Load(new Criterion(LedgerEntity.Tax, TaxAttributes.SystemId, TaxSystemId.GST, Criterion.Operators.NotEqual)) == 0)
            {
                // The first tax with a paid account and the first with a received account may be
                // different taxes.
                var first = taxes.FirstOrDefault(x => x.PaidGLAccount != null);
                var second = taxes.FirstOrDefault(x => x.ReceivedGLAccount != null);

                foreach (Tax tax in taxes)
                {
                    // Every non-GST tax gets the same pair of accounts; a tax keeps no account of
                    // its own, and gets null when none is found.
                    tax.PaidGLAccount = first != null
                        ? first.PaidGLAccount
                        : null;

                    tax.ReceivedGLAccount = second != null
                        ? second.ReceivedGLAccount
                        : null;

                    // The first failed save stops the loop, and taxes already saved keep their new
                    // accounts.
                    status = tax.Save();
                    if (status != Status.Success)
                        return status;
                }
            }
            
            return status;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_4");
                return m_logger;
            }
        }
        private Logger m_logger = null;
    }
}
