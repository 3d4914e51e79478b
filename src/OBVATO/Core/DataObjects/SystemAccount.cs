using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A role of the chart of accounts that the program books to (accounts receivable, accounts
    /// payable, fees, the bank...), by its system id, and the account that holds it, for all
    /// offices or for one.
    /// </summary>
    public class SystemAccount : BusinessObject
    {
        private LazyBusinessObject<GLAccount> m_AccountRef;
        private LazyBusinessObject<InfoBureau> m_InfoBureauRef;

        public SystemAccount(Context context = null) : base(context)
        {
        }

        public SystemAccount(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public SystemAccount(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_AccountRef = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, SystemAccountAttributes.AccountId, false, Context);
            m_InfoBureauRef = new LazyBusinessObject<InfoBureau>(Singleton<InfoBureauCreator>.Instance, this, SystemAccountAttributes.InfoBureauId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DASystemAccount(Context.Storage);
        }

        public override string ToString()
        {
            return Description;
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[SystemAccountAttributes.SystemId]); }
            set
            {
                if (SetAttribute(SystemAccountAttributes.SystemId, value))
                    NotifyPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The name of the role: the entry of its system id in the accounting integration list.
        /// </summary>
        public LocalizableString Name
        {
            get { return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.AccountingIntegrationAccount, SystemId, Context, true); }
        }

        public string Description
        {
            get { return Name != null ? Name.Value : SystemId.ToString(); }
        }

        public int? AccountId
        {
            get { return Attributes[SystemAccountAttributes.AccountId] as int?; }
            set
            {
                if (SetNullableAttribute(SystemAccountAttributes.AccountId, value))
                {
                    m_AccountRef.Reset();
                    NotifyPropertyChanged(nameof(AccountRef));
                }
            }
        }

        public GLAccount AccountRef
        {
            get { return m_AccountRef.Value; }
            set { SetObjectProperty(nameof(AccountRef), m_AccountRef, value); }
        }

        /// <summary>
        /// The office the account is for; none: every office.
        /// </summary>
        public int? InfoBureauId
        {
            get { return Attributes[SystemAccountAttributes.InfoBureauId] as int?; }
            set
            {
                if (SetNullableAttribute(SystemAccountAttributes.InfoBureauId, value))
                {
                    m_InfoBureauRef.Reset();
                    NotifyPropertyChanged(nameof(InfoBureauRef));
                }
            }
        }

        public InfoBureau InfoBureauRef
        {
            get { return m_InfoBureauRef.Value; }
            set { SetObjectProperty(nameof(InfoBureauRef), m_InfoBureauRef, value); }
        }
    }
}
