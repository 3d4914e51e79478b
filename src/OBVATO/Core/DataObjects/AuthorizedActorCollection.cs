/*
 * Holds AuthorizedActor entries, made by the shared AuthorizedActorCreator and stored through a
 * DAAuthorizedActor. When the collection is built under an Actor, each item it sets up is marked
 * as targeting that actor.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AuthorizedActorCollection : BusinessObjectCollection<AuthorizedActor>
    {
        public AuthorizedActorCollection(Context context = null) : base(context)
        {
        }

        public AuthorizedActorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<AuthorizedActor> InstanceCreator
        {
            get { return Singleton<AuthorizedActorCreator>.Instance; }
        }

        /// <summary>
        /// An entry read under its actor is on that actor (the target).
        /// </summary>
        protected override void InitializeInstance(AuthorizedActor instance)
        {
            // Only an Actor parent sets TargetActorId. With no parent, or a parent of any other
            // type, the item keeps whatever target it already had.
            if (Parent is Actor)
                instance.TargetActorId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAuthorizedActor(Context.Storage);
        }
    }
}
