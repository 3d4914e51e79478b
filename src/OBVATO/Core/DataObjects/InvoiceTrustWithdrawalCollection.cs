using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The trust funds reserved for invoices; under an invoice, its reserved amounts.
    /// </summary>
    public class InvoiceTrustWithdrawalCollection : BusinessObjectCollection<InvoiceTrustWithdrawal>
    {
        public InvoiceTrustWithdrawalCollection(Context context = null) : base(context)
        {
        }

        public InvoiceTrustWithdrawalCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<InvoiceTrustWithdrawal> InstanceCreator
        {
            get { return Singleton<InvoiceTrustWithdrawalCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(InvoiceTrustWithdrawal instance)
        {
            if (Parent is ClientTransaction)
                instance.InvoiceRef = (ClientTransaction)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAInvoiceTrustWithdrawal(Context.Storage);
        }
    }
}
