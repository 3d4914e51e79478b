/*
 * Links two actors with a role and a rank on top of LifetimeBusinessObject. Both actors are kept
 * as ids in Attributes and loaded on demand through LazyBusinessObject wrappers built in
 * Initialize. Changing an id resets its wrapper and announces the object property. The role is
 * resolved from its stored id into a LocalizableString of the contact role list and cached in
 * m_Role.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An actor (Actor) who is a contact of another actor (ContactOf), for a period, with a role
    /// from the contact role list, ranked among the contacts of ContactOf.
    /// </summary>
    public class Contact : LifetimeBusinessObject, IRankableObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Actor> m_ContactOf;
        private LocalizableString m_Role;

        public Contact(Context context = null) : base(context)
        {
        }

        public Contact(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Contact(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// When context is null the actor's own Context is used; when both are null, the base gets
        /// null.
        /// </summary>
        public Contact(Actor actor, Actor contactOf, Context context = null) : base(context ?? actor?.Context)
        {
            // These setters hand m_Actor and m_ContactOf to SetObjectProperty, so the wrappers
            // from Initialize must already exist when this body runs.
            Actor = actor;
            ContactOf = contactOf;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ContactAttributes.ActorId, false, Context);
            m_ContactOf = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ContactAttributes.ContactOfId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAContact(Context.Storage);
        }

        public int ActorId
        {
            // A null attribute reads as 0, since Convert.ToInt32 turns null into 0.
            get { return Convert.ToInt32(Attributes[ContactAttributes.ActorId]); }
            set
            {
                // Only when SetAttribute returns true is the wrapper reset and Actor announced, so
                // the next read of Actor goes through a reset wrapper for the new id.
                if (SetAttribute(ContactAttributes.ActorId, value))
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

        public int ContactOfId
        {
            get { return Convert.ToInt32(Attributes[ContactAttributes.ContactOfId]); }
            set
            {
                // Same rule as ActorId: a true result resets m_ContactOf and announces ContactOf.
                if (SetAttribute(ContactAttributes.ContactOfId, value))
                {
                    m_ContactOf.Reset();
                    NotifyPropertyChanged(nameof(ContactOf));
                }
            }
        }

        public Actor ContactOf
        {
            get { return m_ContactOf.Value; }
            set { SetObjectProperty(nameof(ContactOf), m_ContactOf, value); }
        }

        public LocalizableString Role
        {
            get
            {
                // The lookup runs only while m_Role is null and a RoleId is stored; its result is
                // kept and reused on later reads. With no RoleId and nothing assigned, the getter
                // returns null.
                if (m_Role == null && Attributes[ContactAttributes.RoleId] != null)
                    m_Role = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.ContactRole, Convert.ToInt32(Attributes[ContactAttributes.RoleId]), Context);
                return m_Role;
            }
            set { SetAttribute(ContactAttributes.RoleId, value, ref m_Role); }
        }

        public int Rank
        {
            // Rank uses the RankAttributes.Rank key rather than a ContactAttributes key; a null
            // value reads as 0.
            get { return Convert.ToInt32(Attributes[RankAttributes.Rank]); }
            set { SetAttribute(RankAttributes.Rank, value); }
        }
    }
}
