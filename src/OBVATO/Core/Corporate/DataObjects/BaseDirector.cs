using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A director row of the corporations before the corporate actors (schema 1.17): an actor in
    /// a position of a corporation for a period. Administrators (board members) and directors
    /// (officers) share the table, told apart by their type; each reads its positions in its own
    /// list.
    /// </summary>
    [Obsolete("Use CorpoActor instead.")]
    public abstract class BaseDirector : LifetimeBusinessObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<CorporationInfo> m_Corporate;
        private LocalizableString m_Position;

        protected BaseDirector(Context context = null) : base(context)
        {
            if (IsNew)
                Attributes[DirectorAttributes.Type] = DirectorType;
        }

        protected BaseDirector(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The value of the type column for the rows of the subclass.
        /// </summary>
        protected internal abstract int DirectorType { get; }

        /// <summary>
        /// The list of the positions of the subclass.
        /// </summary>
        protected abstract string PositionListName { get; }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, DirectorAttributes.ActorId, false, Context);
            m_Corporate = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, DirectorAttributes.CorporateId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DADirector(Context.Storage);
        }

        public override string ToString()
        {
            return Actor?.DisplayName ?? string.Empty;
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[DirectorAttributes.ActorId]); }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        public int CorporateId
        {
            get { return Convert.ToInt32(Attributes[DirectorAttributes.CorporateId]); }
        }

        public CorporationInfo Corporate
        {
            get { return m_Corporate.Value; }
            set { SetObjectProperty(nameof(Corporate), m_Corporate, value); }
        }

        public LocalizableString Position
        {
            get
            {
                if (m_Position == null && Attributes[DirectorAttributes.Position] != null)
                    m_Position = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(PositionListName, Convert.ToInt32(Attributes[DirectorAttributes.Position]), Context);
                return m_Position;
            }
            set { SetAttribute(DirectorAttributes.Position, value, ref m_Position); }
        }
    }
}
