using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An address of an actor, valid for a period and ranked among the actor's addresses. Its
    /// Format tells which kind it is (NorthAmericanAddress or InternationalAddress). Its type is
    /// an entry of the physical or moral address type list, after the actor.
    /// </summary>
    public abstract class Address : LifetimeBusinessObject, IRankableObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Country> m_Country;
        private LocalizableString m_Type;

        protected Address(Context context = null) : base(context)
        {
        }

        protected Address(int internalId, Context context = null) : base(internalId, context)
        {
        }

        protected Address(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// A new address of the actor.
        /// </summary>
        protected Address(Actor actor, AddressFormat format, Context context = null) : base(context ?? actor?.Context)
        {
            Format = format;
            Actor = actor;
        }

        /// <summary>
        /// A new address of another format standing for the old one: same actor, context, type,
        /// country, delivery information, parent, confidentiality, rank and lifetime (the lines of
        /// the format are the caller's to fill).
        /// </summary>
        protected Address(Address old, AddressFormat format) : this(old.Actor, format, old.Context)
        {
            CountryId = old.CountryId;
            SetAttribute(AddressAttributes.Type, old.Attributes[AddressAttributes.Type], nameof(Type));
            AdditionalDeliveryInformation = old.AdditionalDeliveryInformation;
            ParentId = old.ParentId;
            IsConfidential = old.IsConfidential;
            Rank = old.Rank;
            Start = old.Start;
            End = old.End;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, AddressAttributes.ActorId, false, Context);
            m_Country = new LazyBusinessObject<Country>(Singleton<CountryCreator>.Instance, this, AddressAttributes.CountryId, false, Context);
            PropertyChanged += OnAddressPropertyChanged;
        }

        /// <summary>
        /// Any change of a value marks the link to the parent address as changed.
        /// </summary>
        private void OnAddressPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IsDirty) && e.PropertyName != nameof(IsDeleted) && e.PropertyName != nameof(Error) && e.PropertyName != nameof(Id))
                LinkIsDirty = true;
        }

        /// <summary>
        /// The address written on lines, without its type.
        /// </summary>
        public abstract string FormatAddress();

        public string FormatedAddress
        {
            get { return FormatAddress(); }
        }

        public override string ToString()
        {
            return FormatAddress();
        }

        /// <summary>
        /// Whether the other address is the same place: same format and the same written address
        /// (case and surrounding blanks aside), whatever its owner, type or dates.
        /// </summary>
        public bool IsEquivalent(Address other)
        {
            return other != null && Format == other.Format
                && string.Equals((FormatAddress() ?? string.Empty).Trim(), (other.FormatAddress() ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        #region Properties

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[AddressAttributes.ActorId]); }
            set
            {
                if (SetAttribute(AddressAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        public int CountryId
        {
            get { return Convert.ToInt32(Attributes[AddressAttributes.CountryId]); }
            set
            {
                if (SetAttribute(AddressAttributes.CountryId, value))
                {
                    m_Country.Reset();
                    NotifyPropertyChanged(nameof(Country));
                }
            }
        }

        public virtual Country Country
        {
            get { return m_Country.Value; }
            set { SetObjectProperty(nameof(Country), m_Country, value); }
        }

        public AddressFormat Format
        {
            get { return (AddressFormat)Convert.ToInt32(Attributes[AddressAttributes.Format]); }
            protected set { SetAttribute(AddressAttributes.Format, value); }
        }

        /// <summary>
        /// The type list of the address: "moral_address_type" for a moral actor, else
        /// "physical_address_type".
        /// </summary>
        public string ListTypeName
        {
            get { return BTActor.IsMoralActorType(Actor) ? ListTypeNames.MoralAddressType : ListTypeNames.PhysicalAddressType; }
        }

        public LocalizableString Type
        {
            get
            {
                if (m_Type == null && Attributes[AddressAttributes.Type] != null)
                    m_Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeName, Convert.ToInt32(Attributes[AddressAttributes.Type]), Context);
                return m_Type;
            }
            set { SetAttribute(AddressAttributes.Type, value, ref m_Type); }
        }

        public string AdditionalDeliveryInformation
        {
            get { return Attributes[AddressAttributes.AdditionalDeliveryInformation] as string; }
            set { SetAttribute(AddressAttributes.AdditionalDeliveryInformation, value); }
        }

        /// <summary>
        /// The address of another actor that this one copies (a person's office address taken
        /// from the company).
        /// </summary>
        public int? ParentId
        {
            get { return Attributes[AddressAttributes.ParentId] as int?; }
            set { SetNullableAttribute(AddressAttributes.ParentId, value); }
        }

        /// <summary>
        /// Set by any change of the address: a copy of a parent address (ParentId) then differs
        /// from it, until the link is brought in step again.
        /// </summary>
        public bool LinkIsDirty { get; set; }

        public bool IsConfidential
        {
            get { return Convert.ToBoolean(Attributes[AddressAttributes.IsConfidential]); }
            set { SetAttribute(AddressAttributes.IsConfidential, value); }
        }

        public int Rank
        {
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }

        #endregion

        /// <summary>
        /// The lines that have text, one a line.
        /// </summary>
        protected static string JoinLines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines.Where(x => !string.IsNullOrWhiteSpace(x)));
        }
    }
}
