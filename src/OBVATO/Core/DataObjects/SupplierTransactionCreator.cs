/*
 * Adds supplier transactions to SubLedgerTransactionCreator: Register puts this object among its
 * derived creators, CanCreate picks the supplier types, and Create builds a SupplierTransaction.
 */
using System.Linq;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds the supplier transactions for SubLedgerTransactionCreator: those whose type is one of
    /// the supplier types.
    /// </summary>
    public class SupplierTransactionCreator : IDerivedBusinessObjectCreator<SubLedgerTransaction>, IRegister
    {
        public bool CanCreate(JCAttributeCollection attributes)
        {
            object type = attributes[SubLedgerTransactionAttributes.TransType];
            // A missing type is refused; a stored type is converted to int, then cast to the enum
            // before the lookup.
            return type != null && BTSubLedgerTransaction.SupplierTransactionTypes.Contains((SubLedgerTransactionType)System.Convert.ToInt32(type));
        }

        public SubLedgerTransaction Create(JCAttributeCollection attributes, Context context)
        {
            // There is no type check here; it relies on CanCreate having accepted the attributes.
            return new SupplierTransaction(attributes, context);
        }

        public void Register()
        {
            Singleton<SubLedgerTransactionCreator>.Instance.DerivedCreators.Add(this);
        }
    }
}
