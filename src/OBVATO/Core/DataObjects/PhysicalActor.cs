using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A person: first and last names, gender, title (physical actor title list), initials and
    /// the company (a moral actor) the person works for.
    /// </summary>
    public class PhysicalActor : Actor
    {
        private LazyBusinessObject<Actor> m_Company;
        private LazyBusinessObject<Actor> m_Spouse;
        private LazyBusinessObjectCollection<CitizenshipCollection> m_Citizenships;
        private LocalizableString m_Title;

        public PhysicalActor(Context context = null) : base(context)
        {
            Type = ActorType.Physical;
        }

        public PhysicalActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public PhysicalActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The same actor converted from a MoralActor (BTActor.ConvertToPhysicalActor): it keeps the id, the
        /// new/saved state and the values common to every actor, not those of the MoralActor, and
        /// is of type Physical.
        /// </summary>
        public PhysicalActor(MoralActor actor) : this(actor.Context)
        {
            foreach (var attribute in actor.Attributes)
            {
                if (!(attribute.Key is MoralActorAttributes) && !ActorAttributes.Type.Equals(attribute.Key))
                    Attributes[attribute.Key] = attribute.Value;
            }
            IsNew = actor.IsNew;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Company = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, PhysicalActorAttributes.CompanyId, false, Context);
            m_Spouse = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, PhysicalActorAttributes2.SpouseActorId, false, Context);
            m_Citizenships = CreateLazyDependency(Singleton<CitizenshipCollectionCreator>.Instance, CitizenshipAttributes.ActorId);
        }

        /// <summary>
        /// The countries the person is a citizen of.
        /// </summary>
        public CitizenshipCollection Citizenships
        {
            get { return m_Citizenships.Value; }
        }

        /// <summary>
        /// "Last name, first name", or the one of them that is given.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(LastName))
                    return FirstName ?? string.Empty;
                if (string.IsNullOrWhiteSpace(FirstName))
                    return LastName;
                return LastName + ", " + FirstName;
            }
        }

        public string FirstName
        {
            get { return Attributes[PhysicalActorAttributes.FirstName] as string; }
            set
            {
                if (SetAttribute(PhysicalActorAttributes.FirstName, value))
                    NotifyPropertyChanged(nameof(DisplayName));
            }
        }

        public string LastName
        {
            get { return Attributes[PhysicalActorAttributes.LastName] as string; }
            set
            {
                if (SetAttribute(PhysicalActorAttributes.LastName, value))
                    NotifyPropertyChanged(nameof(DisplayName));
            }
        }

        public Gender Gender
        {
            get { return (Gender)Convert.ToInt32(Attributes[PhysicalActorAttributes.Gender]); }
            set { SetAttribute(PhysicalActorAttributes.Gender, value); }
        }

        public LocalizableString Title
        {
            get
            {
                if (m_Title == null && Attributes[PhysicalActorAttributes.Title] != null)
                    m_Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.PhysicalActorTitle, Convert.ToInt32(Attributes[PhysicalActorAttributes.Title]), Context);
                return m_Title;
            }
            set { SetAttribute(PhysicalActorAttributes.Title, value, ref m_Title); }
        }

        public string Initials
        {
            get { return Attributes[PhysicalActorAttributes.Initials] as string; }
            set { SetAttribute(PhysicalActorAttributes.Initials, value); }
        }

        public int CompanyId
        {
            get { return Convert.ToInt32(Attributes[PhysicalActorAttributes.CompanyId]); }
            set
            {
                if (SetAttribute(PhysicalActorAttributes.CompanyId, value))
                {
                    m_Company.Reset();
                    NotifyPropertyChanged(nameof(Company));
                }
            }
        }

        /// <summary>
        /// The organization the person works for.
        /// </summary>
        public MoralActor Company
        {
            get { return m_Company.Value as MoralActor; }
            set { SetObjectProperty<Actor>(nameof(Company), m_Company, value); }
        }

        /// <summary>
        /// The marital status (its id, business.physical_actor.marital_status); null when not given.
        /// </summary>
        public int? MaritalStatus
        {
            get { return Attributes[PhysicalActorAttributes2.MaritalStatus].CastTo<int?>(); }
            set { SetNullableAttribute(PhysicalActorAttributes2.MaritalStatus, value); }
        }

        public int? SpouseActorId
        {
            get { return Attributes[PhysicalActorAttributes2.SpouseActorId].CastTo<int?>(); }
            set
            {
                if (SetNullableAttribute(PhysicalActorAttributes2.SpouseActorId, value))
                {
                    m_Spouse.Reset();
                    NotifyPropertyChanged(nameof(Spouse));
                }
            }
        }

        /// <summary>
        /// The spouse; null when none is given.
        /// </summary>
        public Actor Spouse
        {
            get { return SpouseActorId.HasValue ? m_Spouse.Value : null; }
        }
    }
}
