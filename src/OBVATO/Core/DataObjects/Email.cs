/*
 * Email keeps one address of an actor as stored attributes, and the owning actor is read lazily by
 * ActorId. Its type is an entry of a list chosen by the actor's kind. ListTypeName reads Actor, so
 * resolving Type may load the actor first. The resolved string is then cached in m_Type until it
 * is set again.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An email address of an actor, ranked among the actor's addresses; its type is an entry of
    /// the physical or moral email type list, after the actor.
    /// </summary>
    public class Email : BusinessObject, IRankableObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LocalizableString m_Type;

        public Email(Context context = null) : base(context)
        {
        }

        public Email(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Email(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The context falls back to the actor's own, and the actor is then assigned through the
        /// Actor property like any later change.
        /// </summary>
        public Email(Actor actor, Context context = null) : base(context ?? actor?.Context)
        {
            Actor = actor;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, EmailAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAEmail(Context.Storage);
        }

        public override string ToString()
        {
            // A null address becomes an empty string, so display code never receives null.
            return Address ?? string.Empty;
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[EmailAttributes.ActorId]); }
            set
            {
                // Only a reported change resets the lazy actor and notifies Actor, so writing the
                // same id again keeps the loaded actor.
                if (SetAttribute(EmailAttributes.ActorId, value))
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
        /// The postal address this email belongs to, if any.
        /// </summary>
        public int? AddressId
        {
            // The stored value must be boxed as int; any other type, or no value, reads as null.
            get { return Attributes[EmailAttributes.AddressId] as int?; }
            set { SetNullableAttribute(EmailAttributes.AddressId, value); }
        }

        public string Address
        {
            get { return Attributes[EmailAttributes.Address] as string; }
            set { SetAttribute(EmailAttributes.Address, value); }
        }

        public string ListTypeName
        {
            // A moral actor uses the moral email type list, and any other actor uses the physical
            // one.
            get { return BTActor.IsMoralActorType(Actor) ? ListTypeNames.MoralEmailType : ListTypeNames.PhysicalEmailType; }
        }

        public LocalizableString Type
        {
            get
            {
                // The lookup runs only when nothing is cached and a type id is stored; with no id,
                // Type stays null.
                if (m_Type == null && Attributes[EmailAttributes.TypeId] != null)
                    m_Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeName, Convert.ToInt32(Attributes[EmailAttributes.TypeId]), Context);
                return m_Type;
            }
            // m_Type is passed by ref so SetAttribute can store the id and refresh the cache in
            // the same call.
            set { SetAttribute(EmailAttributes.TypeId, value, ref m_Type); }
        }

        public bool IsConfidential
        {
            // No stored flag reads as false.
            get { return Convert.ToBoolean(Attributes[EmailAttributes.IsConfidential]); }
            set { SetAttribute(EmailAttributes.IsConfidential, value); }
        }

        public int Rank
        {
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }
    }
}
