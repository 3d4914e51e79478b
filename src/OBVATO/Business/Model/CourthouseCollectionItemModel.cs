/*
 * Wraps a Courthouse data object as an editable item: it exposes the courthouse's district and
 * jurisdiction ids and the names, address, phone and fax of its moral actor. The constructor runs
 * Initialize. Initialize makes sure a moral actor exists, then finds or creates a North American
 * address, a phone and a fax in the actor's own collections. It subscribes to their change events,
 * so edits to any of them are raised again as Address, Phone or Fax notifications on this model.
 * IsDirty adds these parts to the base check. Save stores the actor first, copies its id onto the
 * courthouse, then saves the courthouse through the base class. DetachData removes the three
 * subscriptions.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class CourthouseCollectionItemModel : BusinessObjectModel
    {
        #region Variables

        /// <summary>
        /// m_Address, m_Phone and m_Fax are set once by Initialize and never replaced. Each holds
        /// the same instance that sits in the actor's Addresses or Phones collection, so edits made
        /// through this model change the actor's data directly.
        /// </summary>
        private Address m_Address;
        private Phone m_Phone;
        private Phone m_Fax;
        /// <summary>
        /// Backs NameFRVisibility. Initialize sets it to true, so ActorNameCommandText starts as
        /// "FR".
        /// </summary>
        private bool m_NameFRVisibility;

        #endregion

        #region Constructors

        public CourthouseCollectionItemModel(Courthouse courthouse) : base(courthouse)
        {
            // Initialize has to run here: IsDirty, DetachData and the Address, Phone and Fax
            // properties all depend on the fields it assigns and on the actor it may create.
            Initialize();
        }

        #endregion

        #region Properties

        public int JudicialDistrictId
        {
            get
            {
                return Courthouse.JudicialDistrictId;
            }
            set
            {
                if (Courthouse.JudicialDistrictId != value)
                {
                    Courthouse.JudicialDistrictId = value;
                    // JudicialDistrictCode is read from the courthouse's JudicialDistrict, so it
                    // is notified along with the id to make bindings read it again.
                    NotifyPropertyChanged(nameof(JudicialDistrictId));
                    NotifyPropertyChanged(nameof(JudicialDistrictCode));
                }
            }
        }

        public string JudicialDistrictCode
        {
            get
            {
                if (Courthouse.JudicialDistrict == null)
                {
                    return string.Empty;
                }

                return Courthouse.JudicialDistrict.Code;
            }
        }

        public int? JurisdictionId
        {
            get
            {
                return Courthouse.JurisdictionId;
            }
            set
            {
                if (Courthouse.JurisdictionId != value)
                {
                    Courthouse.JurisdictionId = value;
                    NotifyPropertyChanged(nameof(JurisdictionId));
                    NotifyPropertyChanged(nameof(JurisdictionCode));
                }
            }
        }

        public string JurisdictionCode
        {
            get
            {
                // A null JurisdictionId is a valid state for this int? property and is shown as
                // "*" rather than as a code.
                if (!JurisdictionId.HasValue)
                {
                    return "*";
                }

                // Reached only when JurisdictionId has a value. The code then comes from the
                // courthouse's Jurisdiction navigation object.
                return Courthouse.Jurisdiction.Code;
            }
        }

        public string ActorName
        {
            get
            {
                // Read-only, and it raises no notification of its own. NameFR and NameEN edit the
                // actor's Name and NameEn directly.
                return CourthouseActor.DisplayName;
            }
        }

        public string NameFR
        {
            get
            {
                return CourthouseActor.Name;
            }
            set
            {
                if (CourthouseActor.Name != value)
                {
                    CourthouseActor.Name = value;
                    NotifyPropertyChanged(nameof(NameFR));
                }
            }
        }

        public string NameEN
        {
            get
            {
                return CourthouseActor.NameEn;
            }
            set
            {
                if (CourthouseActor.NameEn != value)
                {
                    CourthouseActor.NameEn = value;
                    NotifyPropertyChanged(nameof(NameEN));
                }
            }
        }

        public Address Address
        {
            get
            {
                return m_Address;
            }
        }

        public Phone Phone
        {
            get
            {
                return m_Phone;
            }
        }

        public Phone Fax
        {
            get
            {
                return m_Fax;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each field is null-checked so that detaching still works when Initialize has not
        /// assigned every field.
        /// </summary>
        protected override void DetachData()
        {
            if (m_Fax != null)
            {
                m_Fax.PropertyChanged -= m_Fax_PropertyChanged;
            }

            if (m_Phone != null)
            {
                m_Phone.PropertyChanged -= m_Phone_PropertyChanged;
            }

            if (m_Address != null)
            {
                m_Address.PropertyChanged -= m_Address_PropertyChanged;
            }
        }

        public override bool IsDirty
        {
            get
            {
                // Address, phone and fax changes are listed here along with the actor.
                return CourthouseActor.IsDirty || Address.IsDirty || Phone.IsDirty || Fax.IsDirty || base.IsDirty;
            }
        }

        /// <summary>
        /// If the actor save returns anything other than Status.Ok, that status is returned and the
        /// courthouse itself is not saved.
        /// </summary>
        public override Status Save()
        {
            // Avoid bo validation when id_actor is null since CourthouseActor.Save() will generate a new actorId and set all actorclassification's actorId
            CourthouseActor.Classifications.DisableObligatoryRule = true;
            Status status = CourthouseActor.Save();

            if (status != Status.Ok)
                return status;

            // The actor id is read only after CourthouseActor.Save(), so an actor created during
            // the save has its id on the courthouse before base.Save() writes it.
            Courthouse.ActorId = CourthouseActor.Id;

            return base.Save();
        }

        protected Phone CourthousePhone
        {
            get
            {
                // Returns the first actor phone whose type system id is MoralPhoneSystemIds.Phone,
                // or null if there is none. Once Initialize adds a new phone of that type, this
                // returns that phone.
                return Courthouse.Actor.Phones.FirstOrDefault(x => x.Type.SystemId == MoralPhoneSystemIds.Phone);
            }
        }

        protected Phone CourthouseFax
        {
            get
            {
                return Courthouse.Actor.Phones.FirstOrDefault(x => x.Type.SystemId == MoralPhoneSystemIds.Fax);
            }
        }

        protected MoralActor CourthouseActor
        {
            get
            {
                // This is null when the actor is missing and also when it is not a MoralActor. In
                // both cases Initialize puts a new MoralActor in its place.
                return Courthouse.Actor as MoralActor;
            }
        }

        private void ValidateAddress(ValidationResult result)
        {
            // An address that is not a NorthAmericanAddress is reported as missing, the same as a
            // null address. A valid address leaves result.ErrorMessage untouched.
            if (Address == null || !(Address is NorthAmericanAddress))
            {
                result.ErrorMessage = string.IsNullOrEmpty(NameFR) ? ModelStrings.InvalidAddress : string.Format(ModelStrings.AddressOfIsMandatory, NameFR);
            }
            else
            {
                if (!Address.IsValid())
                {
                    // The message is a heading followed by one bulleted line per validation error.
                    // For example, with NameFR "X" and errors e1 and e2, it is AddressOf + "X",
                    // then a newline and "    • e1", then a newline and "    • e2".
                    result.ErrorMessage = (string.IsNullOrEmpty(NameFR) ? ModelStrings.InvalidAddress : ModelStrings.AddressOf + NameFR) + Environment.NewLine + "    • " + string.Join(Environment.NewLine + "    • ", Address.ValidationManager.GetErrorMessages());
                }
            }
        }

        private void ValidatePhone(ValidationResult result)
        {
            // A phone whose number has an empty RawInput counts as missing. With NameFR set, the
            // message is PhoneOfIsMandatory formatted with that name.
            if (Phone == null || string.IsNullOrEmpty(Phone.Number.RawInput))
            {
                result.ErrorMessage = string.IsNullOrEmpty(NameFR) ? ModelStrings.InvalidPhone : string.Format(ModelStrings.PhoneOfIsMandatory, NameFR);
            }
            else
            {
                if (!Phone.IsValid())
                {
                    result.ErrorMessage = (string.IsNullOrEmpty(NameFR) ? ModelStrings.InvalidPhone : ModelStrings.PhoneOf + NameFR) + Environment.NewLine + "    • " + string.Join(Environment.NewLine + "    • ", Phone.ValidationManager.GetErrorMessages());
                }
            }
        }

        private void ValidateFax(ValidationResult result)
        {
            // Same pattern as ValidatePhone, using the fax entry and the fax message strings.
            if (Fax == null || string.IsNullOrEmpty(Fax.Number.RawInput))
            {
                result.ErrorMessage = string.IsNullOrEmpty(NameFR) ? ModelStrings.InvalidFax : string.Format(ModelStrings.FaxOfIsMandatory, NameFR);
            }
            else
            {
                if (!Fax.IsValid())
                {
                    result.ErrorMessage = (string.IsNullOrEmpty(NameFR) ? ModelStrings.InvalidFax : ModelStrings.FaxOf + NameFR) + Environment.NewLine + "    • " + string.Join(Environment.NewLine + "    • ", Fax.ValidationManager.GetErrorMessages());
                }
            }
        }

        private void Initialize()
        {
            if (CourthouseActor == null)
            {
                // This also replaces an existing actor that is not a MoralActor, because
                // CourthouseActor returns null for it.
                Courthouse.Actor = new MoralActor(Context, ActorType.Moral);
            }

            m_NameFRVisibility = true;

            // Initialize Address
            Address address = GetActorAddress();
            if (address == null)
            {
                CountryCollection countries = new CountryCollection(Context);
                countries.Load();
                // The loaded countries must include one whose abbreviation, compared in lower
                // case, is "ca". The initializer below reads its Divisions and Abbreviation.
                Country quebec = countries.FirstOrDefault(x => x.Abbreviation.ToLower() == "ca");

                // The default address is a headquarters-type address in that country, with the
                // division whose abbreviation matches "qc" ignoring case and an empty postal code
                // tied to the country's lower-case abbreviation.
                m_Address = new NorthAmericanAddress(CourthouseActor, Context)
                {
                    Type = LocalizableStringManager.Instance.GetLocalizableString("moral_address_type", MoralActorAddressSystemIds.Headquarters, Context, true),
                    Country = quebec,
                    Division = quebec.Divisions.FirstOrDefault(x => x.Abbreviation.Equals("qc", StringComparison.InvariantCultureIgnoreCase)),
                    PostalCode = new JCPostalCode(string.Empty, quebec.Abbreviation.ToLower())
                };
                // Adding the new address to the actor's Addresses makes it the address that
                // GetActorAddress finds from now on.
                CourthouseActor.Addresses.Add(Address);
            }
            else
            {
                m_Address = address;
            }
            // The subscription is made after both branches, so a found address and a new address
            // are both watched.
            m_Address.PropertyChanged += m_Address_PropertyChanged;

            // Initialize Phone
            if (CourthousePhone == null)
            {
                // The new phone gets the phone type and an empty number. Because it is in the
                // actor's Phones, CourthousePhone returns it afterwards.
                m_Phone = new Phone(CourthouseActor, Context)
                {
                    Type = LocalizableStringManager.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Phone, Context, true),
                    Number = new JCPhoneNumber()
                };
                CourthouseActor.Phones.Add(Phone);
            }
            else
            {
                m_Phone = CourthousePhone;
            }
            Phone.PropertyChanged += m_Phone_PropertyChanged;

            // Initialize Fax
            if (CourthouseFax == null)
            {
                // Same as the phone, but typed as a fax, so CourthouseFax and not CourthousePhone
                // matches it.
                m_Fax = new Phone(CourthouseActor, Context)
                {
                    Type = LocalizableStringManager.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Fax, Context, true),
                    Number = new JCPhoneNumber()
                };
                CourthouseActor.Phones.Add(Fax);
            }
            else
            {
                m_Fax = CourthouseFax;
            }
            Fax.PropertyChanged += m_Fax_PropertyChanged;
        }

        private void m_Phone_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes raised while the phone is validating are not passed on, so only real edits
            // produce a Phone notification.
            if (!Phone.IsValidating)
            {
                NotifyPropertyChanged(nameof(Phone));
            }
        }

        private void m_Fax_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Fax.IsValidating)
            {
                NotifyPropertyChanged(nameof(Fax));
            }
        }

        private void m_Address_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Address.IsValidating)
            {
                NotifyPropertyChanged(nameof(Address));
            }
        }

        private Address GetActorAddress()
        {
            // Takes the first address that is a NorthAmericanAddress and ignores other kinds. It
            // returns null when none exists.
            return CourthouseActor.Addresses.FirstOrDefault(x => x is NorthAmericanAddress) as NorthAmericanAddress;
        }

        #endregion

        #region Internal Properties

        internal Courthouse Courthouse
        {
            get
            {
                // This is null when Data is not a Courthouse, and every property above
                // dereferences it.
                return Data as Courthouse;
            }
        }

        public bool NameFRVisibility
        {
            get
            {
                return m_NameFRVisibility;
            }
            set
            {
                if (m_NameFRVisibility != value)
                {
                    m_NameFRVisibility = value;
                    NotifyPropertyChanged(nameof(NameFRVisibility));
                    // ActorNameCommandText is derived from this flag, so it is notified together
                    // with it.
                    NotifyPropertyChanged(nameof(ActorNameCommandText));
                }
            }
        }

        public string ActorNameCommandText
        {
            get
            {
                // true gives "FR" and false gives "EN".
                return NameFRVisibility == true ? "FR" : "EN";
            }
        }

        #endregion
    }
}
