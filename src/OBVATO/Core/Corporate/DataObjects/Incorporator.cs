/*
 * Joins a corporation to an actor, with a rank that orders the founders, and is read and saved
 * through DAIncorporator. Initialize creates the corporation and actor as lazy references keyed on
 * the CorporateId and ActorId attributes, so neither is read until it is first asked for. Setting
 * ActorId drops the cached actor and reports Actor as changed, which keeps the id and the object
 * in step. The object setters go through SetObjectProperty.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A founder of a corporation, ranked among its incorporators.
    /// </summary>
    public class Incorporator : BusinessObject, IRankableObject
    {
        private LazyBusinessObject<CorporationInfo> m_Corporate;
        private LazyBusinessObject<Actor> m_Actor;

        public Incorporator(Context context = null) : base(context)
        {
        }

        public Incorporator(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Incorporator(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both references build their objects through the shared creator singletons from the
            // id stored in the named attribute.
            m_Corporate = new LazyBusinessObject<CorporationInfo>(Singleton<CorporationInfoCreator>.Instance, this, IncorporatorAttributes.CorporateId, false, Context);
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, IncorporatorAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIncorporator(Context.Storage);
        }

        public override string ToString()
        {
            // An incorporator without an actor shows as an empty string rather than null.
            return Actor?.DisplayName ?? string.Empty;
        }

        public CorporationInfo Corporate
        {
            get { return m_Corporate.Value; }
            set { SetObjectProperty(nameof(Corporate), m_Corporate, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[IncorporatorAttributes.ActorId]); }
            set
            {
                // The cached actor is dropped and Actor reported only when SetAttribute reports a
                // change, so the next read of Actor follows the new id.
                if (SetAttribute(IncorporatorAttributes.ActorId, value))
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

        public int Rank
        {
            // Convert.ToInt32 of a null attribute gives 0, so an incorporator with no stored rank
            // reads as rank 0.
            get { return Convert.ToInt32(Attributes[IncorporatorAttributes.Rank]); }
            set { SetAttribute(IncorporatorAttributes.Rank, value); }
        }
    }
}
