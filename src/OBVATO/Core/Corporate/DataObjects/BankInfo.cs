/*
 * Stores one bank link of a corporation, holding its corporation, bank, branch address and contact
 * as lazy links over id attributes. Initialize builds each link with the matching shared creator.
 * Setting an id resets its link and signals the object property. Reads and writes go through a
 * DABankInfo on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A bank of a corporation for a period: the bank, its branch (an address of the bank) and the
    /// person to reach there.
    /// </summary>
    public class BankInfo : LifetimeBusinessObject
    {
        /// <summary>
        /// Each lazy link is tied to the id attribute named in Initialize and is read only when its
        /// property is first used.
        /// </summary>
        private LazyBusinessObject<CorporationInfo> m_Corporation;
        private LazyBusinessObject<Actor> m_Bank;
        private LazyBusinessObject<Address> m_Sucursal;
        private LazyBusinessObject<Actor> m_Contact;

        public BankInfo(Context context = null) : base(context)
        {
        }

        public BankInfo(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public BankInfo(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Corporation = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, BankInfoAttributes.CorporationId, false, Context);
            m_Bank = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, BankInfoAttributes.BankId, false, Context);
            m_Sucursal = new LazyBusinessObject<Address>(Singleton<AddressCreator>.Instance, this, BankInfoAttributes.SucursalId, false, Context);
            m_Contact = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, BankInfoAttributes.ContactId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DABankInfo(Context.Storage);
        }

        public override string ToString()
        {
            // Gives an empty string when no bank is linked or its display name is null, so a list
            // never shows null.
            return Bank?.DisplayName ?? string.Empty;
        }

        public CorporationInfo Corporation
        {
            get { return m_Corporation.Value; }
            set { SetObjectProperty(nameof(Corporation), m_Corporation, value); }
        }

        public int BankId
        {
            // Convert.ToInt32 reads a missing attribute as 0.
            get { return Convert.ToInt32(Attributes[BankInfoAttributes.BankId]); }
            set
            {
                // Only a real change resets the held bank, so setting the same id again keeps the
                // loaded object and raises no notice for Bank.
                if (SetAttribute(BankInfoAttributes.BankId, value))
                {
                    m_Bank.Reset();
                    NotifyPropertyChanged(nameof(Bank));
                }
            }
        }

        public Actor Bank
        {
            get { return m_Bank.Value; }
            set { SetObjectProperty(nameof(Bank), m_Bank, value); }
        }

        /// <summary>
        /// The branch: an address of the bank.
        /// </summary>
        public Address Sucursal
        {
            get { return m_Sucursal.Value; }
            set { SetObjectProperty(nameof(Sucursal), m_Sucursal, value); }
        }

        public int? ContactId
        {
            // A missing attribute reads as null rather than 0, so a bank link may have no contact.
            get { return Attributes[BankInfoAttributes.ContactId] == null ? (int?)null : Convert.ToInt32(Attributes[BankInfoAttributes.ContactId]); }
            set
            {
                // SetNullableAttribute stores null when the value has none; a change drops the
                // held contact so Contact follows the new id.
                if (SetNullableAttribute(BankInfoAttributes.ContactId, value))
                {
                    m_Contact.Reset();
                    NotifyPropertyChanged(nameof(Contact));
                }
            }
        }

        public Actor Contact
        {
            get { return m_Contact.Value; }
            set { SetObjectProperty(nameof(Contact), m_Contact, value); }
        }
    }
}
