using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AuthorizedMatterActorCollection : BusinessObjectCollection<AuthorizedMatterActor>
    {
        public AuthorizedMatterActorCollection(Context context = null) : base(context)
        {
        }

        public AuthorizedMatterActorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<AuthorizedMatterActor> InstanceCreator
        {
            get { return Singleton<AuthorizedMatterActorCreator>.Instance; }
        }

        /// <summary>
        /// An entry read under its matter belongs to it.
        /// </summary>
        protected override void InitializeInstance(AuthorizedMatterActor instance)
        {
            if (Parent is Matter)
                instance.MatterId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAuthorizedMatterActor(Context.Storage);
        }

        /// <summary>
        /// The actors of all the entries, read in one query (only the attributes given, when
        /// given).
        /// </summary>
        public ActorCollection LoadRelatedActors(IEnumerable<Enum> attributes = null)
        {
            return RelatedObjectsLoader.Load<ActorCollection, Actor>(new ActorCollection(Context), BusinessEntity.Actor, StandardAttributes.Id, this.Select(x => x.ActorId), attributes);
        }

        /// <summary>
        /// Gives each entry its actor among those given, without reading it again.
        /// </summary>
        public void AssignActors(IEnumerable<Actor> actors)
        {
            Dictionary<int, Actor> byId = actors.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (AuthorizedMatterActor item in this)
            {
                Actor actor;
                if (byId.TryGetValue(item.ActorId, out actor))
                {
                    item.Tracker.Pause();
                    item.Actor = actor;
                    item.Tracker.Resume();
                }
            }
        }
    }
}
