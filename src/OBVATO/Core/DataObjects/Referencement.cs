using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A referral of a client or a matter (the object, by class and id) by an actor, for a period,
    /// with the incentive the referrer gets (its mode and value). A matter's referral copied from
    /// its client's keeps the client's one as ParentId.
    /// </summary>
    public class Referencement : LifetimeBusinessObject
    {
        private LazyBusinessObject<Actor> m_ActorRef;

        public Referencement(Context context = null) : base(context)
        {
        }

        public Referencement(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Referencement(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_ActorRef = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ReferencementAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAReferencement(Context.Storage);
        }

        public override string ToString()
        {
            return ActorRef?.ToString() ?? string.Empty;
        }

        #region Properties

        /// <summary>
        /// The actor who referred the client or the matter.
        /// </summary>
        public int ActorId
        {
            get { return Attributes[ReferencementAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(ReferencementAttributes.ActorId, value); }
        }

        public Actor ActorRef
        {
            get { return m_ActorRef.Value; }
            set { SetObjectProperty(nameof(ActorRef), m_ActorRef, value); }
        }

        public int ObjectClassId
        {
            get { return Attributes[ReferencementAttributes.ObjectClassId].CastTo<int>(); }
            set { SetAttribute(ReferencementAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Attributes[ReferencementAttributes.ObjectId].CastTo<int>(); }
            set { SetAttribute(ReferencementAttributes.ObjectId, value); }
        }

        /// <summary>
        /// The referral this one was copied from (the client's, for a matter's).
        /// </summary>
        public int? ParentId
        {
            get { return Attributes[ReferencementAttributes.ParentId].CastTo<int?>(); }
            set { SetNullableAttribute(ReferencementAttributes.ParentId, value); }
        }

        public IncentiveMode? IncentiveMode
        {
            get { return Attributes[ReferencementAttributes.IncentiveMode].CastTo<IncentiveMode?>(); }
            set { SetNullableAttribute(ReferencementAttributes.IncentiveMode, value); }
        }

        public decimal? IncentiveValue
        {
            get { return Attributes[ReferencementAttributes.IncentiveValue].CastTo<decimal?>(); }
            set { SetNullableAttribute(ReferencementAttributes.IncentiveValue, value); }
        }

        #endregion
    }
}
