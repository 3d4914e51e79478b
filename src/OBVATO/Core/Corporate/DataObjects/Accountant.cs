/*
 * Holds one accountant record whose attributes store ids, and turns those ids into related objects
 * on demand. Initialize wraps the corporation, firm, contact and address ids in lazy loaders tied
 * to this object. Object properties read and write through these loaders. The id setters store the
 * raw id, then reset the matching loader so the next read fetches the new target.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// The accountant or auditor of a corporation for a period: a firm (or a person alone as
    /// Contact), the person to reach there and the address to write to.
    /// </summary>
    public class Accountant : LifetimeBusinessObject
    {
        private LazyBusinessObject<CorporationInfo> m_Corporation;
        private LazyBusinessObject<Actor> m_AccountantFirm;
        private LazyBusinessObject<Actor> m_Contact;
        private LazyBusinessObject<Address> m_AddressRef;

        public Accountant(Context context = null) : base(context)
        {
        }

        public Accountant(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Accountant(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Each loader reads its id from the named attribute of this object and loads through
            // the given creator in this object's Context.
            m_Corporation = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, AccountantAttributes.CorporationId, false, Context);
            m_AccountantFirm = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, AccountantAttributes.AccountantFirmId, false, Context);
            m_Contact = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, AccountantAttributes.ContactId, false, Context);
            m_AddressRef = new LazyBusinessObject<Address>(Singleton<AddressCreator>.Instance, this, AccountantAttributes.AddressRefId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            // A new data-access instance is created on every call, bound to the current Context's
            // storage.
            return new DAAccountant(Context.Storage);
        }

        public override string ToString()
        {
            // Falls back from the firm's name to the contact's name, then to an empty string, and
            // each step may trigger a lazy load.
            return AccountantFirm?.DisplayName ?? Contact?.DisplayName ?? string.Empty;
        }

        public CorporationInfo Corporation
        {
            get { return m_Corporation.Value; }
            set { SetObjectProperty(nameof(Corporation), m_Corporation, value); }
        }

        public int? AccountantFirmId
        {
            // A missing attribute reads as null; any other stored value goes through Convert, so
            // boxed numbers of another width still come back as int.
            get { return Attributes[AccountantAttributes.AccountantFirmId] == null ? (int?)null : Convert.ToInt32(Attributes[AccountantAttributes.AccountantFirmId]); }
            set
            {
                // The cached firm is reset and listeners are told only when SetNullableAttribute
                // reports a change, so setting the same id keeps the loaded object.
                if (SetNullableAttribute(AccountantAttributes.AccountantFirmId, value))
                {
                    m_AccountantFirm.Reset();
                    NotifyPropertyChanged(nameof(AccountantFirm));
                }
            }
        }

        public Actor AccountantFirm
        {
            get { return m_AccountantFirm.Value; }
            set { SetObjectProperty(nameof(AccountantFirm), m_AccountantFirm, value); }
        }

        public int? ContactId
        {
            get { return Attributes[AccountantAttributes.ContactId] == null ? (int?)null : Convert.ToInt32(Attributes[AccountantAttributes.ContactId]); }
            set
            {
                if (SetNullableAttribute(AccountantAttributes.ContactId, value))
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

        public Address AddressRef
        {
            get { return m_AddressRef.Value; }
            set { SetObjectProperty(nameof(AddressRef), m_AddressRef, value); }
        }

        public AccountantRoles Role
        {
            // Convert.ToInt32 turns a null attribute into 0, so an unset role reads as the
            // AccountantRoles value 0.
            get { return (AccountantRoles)Convert.ToInt32(Attributes[AccountantAttributes.Role]); }
            set { SetAttribute(AccountantAttributes.Role, (int)value); }
        }
    }
}
