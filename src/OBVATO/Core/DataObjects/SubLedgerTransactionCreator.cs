using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds a sub-ledger transaction of the class its type names: the derived creators
    /// (ClientTransactionCreator, TrustTransactionCreator, SupplierTransactionCreator) are asked
    /// first, else a plain SubLedgerTransaction is built.
    /// </summary>
    public class SubLedgerTransactionCreator : Singleton<SubLedgerTransactionCreator>, IBusinessObjectCreator<SubLedgerTransaction>, IBusinessObjectCreator, IInheritableBusinessObjectCreator<SubLedgerTransaction>
    {
        private readonly DerivedBusinessObjectCreators<SubLedgerTransaction> m_DerivedCreators = new DerivedBusinessObjectCreators<SubLedgerTransaction>();

        public DerivedBusinessObjectCreators<SubLedgerTransaction> DerivedCreators
        {
            get
            {
                // The subclasses register their creators at the core's initialization.
                if (!CoreInitializer.IsInitiazed)
                    CoreInitializer.Intialize();
                return m_DerivedCreators;
            }
        }

        /// <summary>
        /// The transaction read by id, as its subclass; null when it cannot be read.
        /// </summary>
        public SubLedgerTransaction Create(int id, Context context)
        {
            SubLedgerTransaction transaction = new SubLedgerTransaction(id, context);
            return transaction.Load() == Status.Success ? Create(transaction.Attributes, context) : null;
        }

        public SubLedgerTransaction Create(JCAttributeCollection attributes, Context context)
        {
            return DerivedCreators.Create(attributes, context) ?? new SubLedgerTransaction(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
