/*
 * Keeps one conflict-of-interest record for an actor and a matter. ActorId, MatterId and State
 * live in the attribute collection, while Actor and MatterRef are loaded on demand through
 * LazyBusinessObject wrappers keyed on those same id attributes. Initialize builds the wrappers
 * after the base setup. GetDAInstance supplies the DAConflictStatus that reads and writes the row
 * through Context.Storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The state of the conflict of interest check of an actor in a matter (pending, accepted, denied, detected...).
    /// </summary>
    public class ConflictStatus : BusinessObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<Matter> m_MatterRef;

        public ConflictStatus(Context context = null) : base(context)
        {
        }

        public ConflictStatus(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ConflictStatus(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Each wrapper gets its creator singleton, this object and the id attribute it reads,
            // which ties Actor to ActorId and MatterRef to MatterId.
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ConflictStatusAttributes.ActorId, false, Context);
            m_MatterRef = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, ConflictStatusAttributes.MatterId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAConflictStatus(Context.Storage);
        }

        public override string ToString()
        {
            // The text is only the enum name of State, with no actor or matter in it.
            return State.ToString();
        }

        #region Properties

        public int ActorId
        {
            get { return Attributes[ConflictStatusAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(ConflictStatusAttributes.ActorId, value); }
        }

        public int MatterId
        {
            get { return Attributes[ConflictStatusAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(ConflictStatusAttributes.MatterId, value); }
        }

        public ConflictStatusState State
        {
            // The stored value is read through CastTo into ConflictStatusState and written back
            // with SetAttribute, like the ids.
            get { return Attributes[ConflictStatusAttributes.State].CastTo<ConflictStatusState>(); }
            set { SetAttribute(ConflictStatusAttributes.State, value); }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            // SetObjectProperty receives the property name and the same wrapper the getter reads,
            // so an assigned actor is the one later reads see.
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        public Matter MatterRef
        {
            get { return m_MatterRef.Value; }
            set { SetObjectProperty(nameof(MatterRef), m_MatterRef, value); }
        }

        #endregion
    }
}
