/*
 * Holds a phone number that belongs to an actor. It also carries an optional address id, a listed
 * type, a confidentiality flag and a rank that orders the actor's numbers. The actor is read
 * lazily from ActorId, and the type entry is looked up in the moral or the physical phone type
 * list depending on that actor. A PropertyChanged handler sets LinkIsDirty on every edit other
 * than a few state properties.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A phone number of an actor, ranked among the actor's numbers; its type is an entry of the
    /// physical or moral phone type list, after the actor.
    /// </summary>
    public class Phone : BusinessObject, IRankableObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        /// <summary>
        /// Caches the type entry. It is filled on the first read of Type, from TypeId and the list
        /// chosen by the actor.
        /// </summary>
        private LocalizableString m_Type;

        public Phone(Context context = null) : base(context)
        {
        }

        public Phone(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Phone(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        public Phone(Actor actor, Context context = null) : base(context ?? actor?.Context)
        {
            Actor = actor;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Reads the Actor through ActorCreator only when it is first asked for, from the id in
            // ActorId.
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, PhoneAttributes.ActorId, false, Context);
            PropertyChanged += (sender, e) =>
            {
                // Changes of IsDirty, IsDeleted, Error and Id do not count; any other property
                // change sets LinkIsDirty, and nothing here clears it.
                if (e.PropertyName != nameof(IsDirty) && e.PropertyName != nameof(IsDeleted) && e.PropertyName != nameof(Error) && e.PropertyName != nameof(Id))
                    LinkIsDirty = true;
            };
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAPhone(Context.Storage);
        }

        public override string ToString()
        {
            // Gives an empty string when there is no number.
            return Number?.ToString() ?? string.Empty;
        }

        public int ActorId
        {
            // A null attribute reads as 0.
            get { return Convert.ToInt32(Attributes[PhoneAttributes.ActorId]); }
            set
            {
                // Only a real change drops the cached Actor and raises a change for Actor as well.
                if (SetAttribute(PhoneAttributes.ActorId, value))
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

        /// <summary>
        /// The address this number belongs to, if any.
        /// </summary>
        public int? AddressId
        {
            get { return Attributes[PhoneAttributes.AddressId] as int?; }
            set { SetNullableAttribute(PhoneAttributes.AddressId, value); }
        }

        public string ListTypeName
        {
            // BTActor.IsMoralActorType decides on the current Actor which list the type id is
            // looked up in, so reading Type may load the actor.
            get { return BTActor.IsMoralActorType(Actor) ? ListTypeNames.MoralPhoneType : ListTypeNames.PhysicalPhoneType; }
        }

        public LocalizableString Type
        {
            get
            {
                // The entry is looked up once and then cached. While TypeId is null, every read
                // returns null and tries the lookup again.
                if (m_Type == null && Attributes[PhoneAttributes.TypeId] != null)
                    m_Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeName, Convert.ToInt32(Attributes[PhoneAttributes.TypeId]), Context);
                return m_Type;
            }
            // The cache is passed by reference along with the TypeId attribute, so SetAttribute
            // gets both.
            set { SetAttribute(PhoneAttributes.TypeId, value, ref m_Type); }
        }

        public JCPhoneNumber Number
        {
            get
            {
                object value = Attributes[PhoneAttributes.Number];
                // A stored string is wrapped again on every read, with an empty second argument. A
                // value that is already a JCPhoneNumber is returned as it is, and anything else
                // gives null.
                if (value is string)
                    return new JCPhoneNumber((string)value, "");
                return value as JCPhoneNumber;
            }
            set { SetAttribute(PhoneAttributes.Number, value); }
        }

        /// <summary>
        /// The phone of another actor that this one copies.
        /// </summary>
        public int? ParentId
        {
            get { return Attributes[PhoneAttributes.ParentId] as int?; }
            set { SetNullableAttribute(PhoneAttributes.ParentId, value); }
        }

        /// <summary>
        /// Set by any change of the phone: a copy of a parent phone (ParentId) then differs from
        /// it, until the link is brought in step again.
        /// </summary>
        public bool LinkIsDirty { get; set; }

        public bool IsConfidential
        {
            // A null attribute reads as false.
            get { return Convert.ToBoolean(Attributes[PhoneAttributes.IsConfidential]); }
            set { SetAttribute(PhoneAttributes.IsConfidential, value); }
        }

        public int Rank
        {
            // Rank is kept under the shared RankAttributes key, which is the key
            // RankableBusinessObjectCollection sorts on and renumbers.
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }
    }
}
