using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An organization (a company, a group, a courthouse...): its name in French and English and
    /// its minute book (the corporate book matter kept for it).
    /// </summary>
    public class MoralActor : Actor
    {
        private LazyBusinessObject<Matter> m_MinuteBook;

        public MoralActor(Context context = null) : base(context)
        {
            Type = ActorType.Moral;
        }

        /// <summary>
        /// A new organization of that type (a group, a courthouse...).
        /// </summary>
        public MoralActor(Context context, ActorType type) : base(context)
        {
            Type = type;
        }

        public MoralActor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public MoralActor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The same actor converted from a PhysicalActor (BTActor.ConvertToMoralActor): it keeps the id, the
        /// new/saved state and the values common to every actor, not those of the PhysicalActor, and
        /// is of type Moral.
        /// </summary>
        public MoralActor(PhysicalActor actor) : this(actor.Context)
        {
            foreach (var attribute in actor.Attributes)
            {
                if (!(attribute.Key is PhysicalActorAttributes) && !ActorAttributes.Type.Equals(attribute.Key))
                    Attributes[attribute.Key] = attribute.Value;
            }
            IsNew = actor.IsNew;
            Name = actor.DisplayName;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_MinuteBook = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, MoralActorAttributes.MinuteBookId, false, Context);
        }

        public override string DisplayName
        {
            get { return Name ?? string.Empty; }
        }

        public string Name
        {
            get { return Attributes[MoralActorAttributes.Name] as string; }
            set
            {
                if (SetAttribute(MoralActorAttributes.Name, value))
                    NotifyPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// The English name, when it differs.
        /// </summary>
        public string NameEn
        {
            get { return Attributes[MoralActorAttributes.NameEn] as string; }
            set { SetAttribute(MoralActorAttributes.NameEn, value); }
        }

        public int MinuteBookId
        {
            get { return Convert.ToInt32(Attributes[MoralActorAttributes.MinuteBookId]); }
            set
            {
                if (SetAttribute(MoralActorAttributes.MinuteBookId, value))
                {
                    m_MinuteBook.Reset();
                    NotifyPropertyChanged(nameof(MinuteBook));
                }
            }
        }

        public Matter MinuteBook
        {
            get { return m_MinuteBook.Value; }
        }
    }
}
