using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class InvoiceTrustWithdrawalCreator : Singleton<InvoiceTrustWithdrawalCreator>, IBusinessObjectCreator<InvoiceTrustWithdrawal>
    {
        /// <summary>
        /// The trust withdrawal of an invoice read by id; null when it cannot be read.
        /// </summary>
        public InvoiceTrustWithdrawal Create(int id, Context context)
        {
            InvoiceTrustWithdrawal item = new InvoiceTrustWithdrawal(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public InvoiceTrustWithdrawal Create(JCAttributeCollection attributes, Context context)
        {
            return new InvoiceTrustWithdrawal(attributes, context);
        }
    }
}
