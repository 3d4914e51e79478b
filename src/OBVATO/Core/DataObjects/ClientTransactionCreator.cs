/*
 * Recognises sub-ledger transaction attributes whose TransType is a client transaction type and
 * builds a ClientTransaction for them; Register adds this instance to the shared
 * SubLedgerTransactionCreator singleton's DerivedCreators.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class ClientTransactionCreator : IDerivedBusinessObjectCreator<SubLedgerTransaction>, IRegister
    {
        #region Interface Implementations

        public bool CanCreate(JCAttributeCollection attributes)
        {
            // Undefined is passed to CastTo as the fallback for the TransType attribute.
            var subLedgerTransType = attributes[SubLedgerTransactionAttributes.TransType].CastTo(SubLedgerTransactionType.Undefined);
            return BTSubLedgerTransaction.ClientTransactionTypes.Contains(subLedgerTransType);
        }

        public SubLedgerTransaction Create(JCAttributeCollection attributes, Context context)
        {
            // No type check happens here, so any attributes produce a ClientTransaction.
            return new ClientTransaction(attributes, context);
        }

        public void Register()
        {
            var creator = Singleton<SubLedgerTransactionCreator>.Instance;
            creator.DerivedCreators.Add(this);
        }

        #endregion
    }
}
