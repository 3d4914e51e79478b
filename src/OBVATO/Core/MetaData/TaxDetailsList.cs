/*
 * Holds one tax line (a TaxId with amount, adjustment and computed tax) and a list type grouping
 * such lines, each with its own factory. TaxDetails keeps the Tax object as a cache beside the id.
 * GetTax creates it on demand, setting TaxId drops it, and SetTax replaces both together.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class TaxDetails : BaseMetaData
    {
        private Tax m_Tax;
        /// <summary>
        /// Returns the cached Tax. When none is cached, TaxId is nonzero and a context is given, it
        /// creates one through TaxCreator.Instance and keeps it. Otherwise it returns null, and a
        /// later call with a context tries again.
        /// </summary>
        public Tax GetTax(Context context)
        {
            if(m_Tax == null && TaxId != 0 && context != null)
            {
                m_Tax = TaxCreator.Instance.Create(TaxId, context);
            }
            return m_Tax;
        }

        /// <summary>
        /// Writes the field rather than the TaxId setter, so the Tax just cached is not cleared;
        /// only TaxId is notified.
        /// </summary>
        public void SetTax(Tax tax)
        {
            if (tax != m_Tax)
            {
                m_Tax = tax;
                m_TaxId = m_Tax.Id;
                NotifyPropertyChanged(nameof(TaxId));
            }
        }

        private int m_TaxId;
        public int TaxId
        {
            get { return m_TaxId; }
            set
            {
                if (value != m_TaxId)
                {
                    m_TaxId = value;
                    // Clears the cache so the next GetTax builds the Tax for the new id instead of
                    // returning the one for the old id.
                    m_Tax = null;
                    NotifyPropertyChanged(nameof(TaxId));
                }
            }
        }

        private decimal m_Amount;
        public decimal Amount { get { return m_Amount; } set { if (value != m_Amount) { m_Amount = value; NotifyPropertyChanged(nameof(Amount)); } } }

        private decimal m_Adjustment;
        public decimal Adjustment { get { return m_Adjustment; } set { if (value != m_Adjustment) { m_Adjustment = value; NotifyPropertyChanged(nameof(Adjustment)); } } }

        private decimal m_ComputedTax;
        public decimal ComputedTax { get { return m_ComputedTax; } set { if (value != m_ComputedTax) { m_ComputedTax = value; NotifyPropertyChanged(nameof(ComputedTax)); } } }

    }

    public class TaxDetailsFactory : MetaDataFactoryRegister<TaxDetails>
    {
        public TaxDetailsFactory() : base(() => { return new TaxDetails(); })
        { }
    }

    public class TaxDetailsList : BaseMetaData
    {
        /// <summary>
        /// Taxes is null until assigned, and only replacing the collection notifies this object.
        /// </summary>
        private ObservableItemCollection<TaxDetails> m_Taxes;
        public ObservableItemCollection<TaxDetails> Taxes { get { return m_Taxes; } set { if (m_Taxes != value) { m_Taxes = value; NotifyPropertyChanged("Taxes"); } } }
    }

    public class TaxDetailsListFactory : MetaDataFactoryRegister<TaxDetailsList>
    {
        public TaxDetailsListFactory() : base(() => { return new TaxDetailsList(); })
        { }
    }
}
