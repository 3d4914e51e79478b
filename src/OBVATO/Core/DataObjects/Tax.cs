using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A sales tax (GST, QST, HST...): its localized name, its registration number, the accounts
    /// where the tax paid and the tax received are booked, and its rates over time.
    /// </summary>
    public class Tax : BusinessObject
    {
        private LocalizableString m_Name;
        private LazyBusinessObject<GLAccount> m_PaidGLAccount;
        private LazyBusinessObject<GLAccount> m_ReceivedGLAccount;
        private LazyBusinessObjectCollection<TaxRateCollection> m_Rates;

        public Tax(Context context = null) : base(context)
        {
        }

        public Tax(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Tax(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_PaidGLAccount = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, TaxAttributes.PaidGLAccountId, false, Context);
            m_ReceivedGLAccount = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, TaxAttributes.ReceivedGLAccountId, false, Context);
            m_Rates = CreateLazyDependency(Singleton<TaxRateCollectionCreator>.Instance, TaxRateAttributes.TaxId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DATax(Context.Storage);
        }

        public override string ToString()
        {
            return Name != null ? Name.Value : string.Empty;
        }

        /// <summary>
        /// The tax on the amount at the date, by the rate in force then (0 without one).
        /// </summary>
        public decimal Compute(decimal amount, DateTime date)
        {
            TaxRate rate = Rates.Get(date);
            return rate == null ? decimal.Zero : rate.Compute(amount, date);
        }

        /// <summary>
        /// The name, a localizable string of the "tax_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[TaxAttributes.NameId] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.TaxName, Convert.ToInt32(Attributes[TaxAttributes.NameId]), Context);
                return m_Name;
            }
            set { SetAttribute(TaxAttributes.NameId, value, ref m_Name); }
        }

        /// <summary>
        /// The firm's registration number for the tax.
        /// </summary>
        public string Number
        {
            get { return Attributes[TaxAttributes.Number] as string; }
            set { SetAttribute(TaxAttributes.Number, value); }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[TaxAttributes.SystemId]); }
            set { SetAttribute(TaxAttributes.SystemId, value); }
        }

        public int? PaidGLAccountId
        {
            get { return Attributes[TaxAttributes.PaidGLAccountId] as int?; }
            set
            {
                if (SetNullableAttribute(TaxAttributes.PaidGLAccountId, value))
                {
                    m_PaidGLAccount.Reset();
                    NotifyPropertyChanged(nameof(PaidGLAccount));
                }
            }
        }

        /// <summary>
        /// The account of the tax the firm pays on its purchases.
        /// </summary>
        public GLAccount PaidGLAccount
        {
            get { return m_PaidGLAccount.Value; }
            set { SetObjectProperty(nameof(PaidGLAccount), m_PaidGLAccount, value); }
        }

        public int? ReceivedGLAccountId
        {
            get { return Attributes[TaxAttributes.ReceivedGLAccountId] as int?; }
            set
            {
                if (SetNullableAttribute(TaxAttributes.ReceivedGLAccountId, value))
                {
                    m_ReceivedGLAccount.Reset();
                    NotifyPropertyChanged(nameof(ReceivedGLAccount));
                }
            }
        }

        /// <summary>
        /// The account of the tax the firm charges on its invoices.
        /// </summary>
        public GLAccount ReceivedGLAccount
        {
            get { return m_ReceivedGLAccount.Value; }
            set { SetObjectProperty(nameof(ReceivedGLAccount), m_ReceivedGLAccount, value); }
        }

        public TaxRateCollection Rates
        {
            get { return m_Rates.Value; }
        }
    }
}
