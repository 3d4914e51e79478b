using System;
using System.ComponentModel;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A transaction of a supplier's account: a purchase (an invoice of the supplier), a credit, a
    /// payment or a refund, an expense account. Its taxes are kept with it, as in ClientTransaction.
    /// </summary>
    public class SupplierTransaction : SubLedgerTransaction
    {
        public SupplierTransaction(Context context = null) : this(0, context)
        {
        }

        public SupplierTransaction(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public SupplierTransaction(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// Follows the changes of the tax list read from storage.
        /// </summary>
        internal override void FinishLoad()
        {
            base.FinishLoad();
            if (Taxes != null)
                AddHandler<EventArgs>(Taxes.Taxes, "Changed", TaxesChanged);
        }

        /// <summary>
        /// The taxes of the purchase or credit, each with its computed amount.
        /// </summary>
        public TaxDetailsList Taxes
        {
            get { return Attributes[SupplierTransactionAttributes.Taxes] as TaxDetailsList; }
            set
            {
                TaxDetailsList current = Taxes;
                if (ReferenceEquals(current, value))
                    return;

                if (current != null)
                {
                    RemoveHandler(current, new EventHandler<PropertyChangedEventArgs>(TaxesPropertyChanged));
                    RemoveHandler<EventArgs>(current.Taxes, "Changed", TaxesChanged);
                }
                SetAttribute(SupplierTransactionAttributes.Taxes, value);
                if (value != null)
                {
                    AddHandler(value, new EventHandler<PropertyChangedEventArgs>(TaxesPropertyChanged));
                    AddHandler<EventArgs>(value.Taxes, "Changed", TaxesChanged);
                }
            }
        }

        private void TaxesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(Taxes));
        }

        private void TaxesChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(Taxes));
        }
    }
}
