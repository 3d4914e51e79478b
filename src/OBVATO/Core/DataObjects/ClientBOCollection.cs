/*
 * A collection of client records that reads related data for all its clients with one query each
 * and hands it to the clients, so reading actors or classifications does not cost one query per
 * client. The Load methods return what they read. The Assign methods put such objects into the
 * matching clients through their SetLoaded methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClientBOCollection : BusinessObjectCollection<ClientBO>
    {
        public ClientBOCollection(Context context = null) : base(context)
        {
        }

        public ClientBOCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ClientBO> InstanceCreator
        {
            get { return Singleton<ClientBOCreator>.Instance; }
        }

        protected override void InitializeInstance(ClientBO instance)
        {
            // When the collection belongs to an actor, each instance it initializes gets that
            // actor.
            if (Parent is Actor)
                instance.Actor = (Actor)Parent;
        }

        /// <summary>
        /// The actors of all the clients, read in one query.
        /// </summary>
        public ActorCollection LoadActors()
        {
            ActorCollection actors = new ActorCollection(Context);
            // Ids of 0 are dropped and duplicates merged: for ActorIds 5, 5, 0 and 9 the query
            // asks for 5 and 9. With no ids left, no query runs and the collection comes back
            // empty.
            int[] ids = this.Select(x => x.ActorId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
                actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return actors;
        }

        /// <summary>
        /// Gives each client its actor among those given, without reading it again.
        /// </summary>
        public void AssignActors(IEnumerable<Actor> actors)
        {
            // Grouping by id and keeping the first entry stops ToDictionary from throwing when the
            // same actor is given twice. A client whose actor is not among those given keeps its
            // own lazy actor.
            Dictionary<int, Actor> byId = actors.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ClientBO client in this)
            {
                if (byId.TryGetValue(client.ActorId, out Actor actor))
                    client.SetLoadedActor(actor);
            }
        }

        /// <summary>
        /// The classification links of all the clients, read in one query.
        /// </summary>
        public ClassificationItemLinkCollection LoadRelatedClassifications()
        {
            ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(Context);
            // Clients with id 0 are left out.
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId, ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                // The class id filter keeps out links of other object kinds that share an id with
                // a client.
                criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(ClientBO)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                links.Load(criteria);
            }
            return links;
        }

        /// <summary>
        /// Gives each client its links among those given, without reading them again.
        /// </summary>
        public void AssignClassifications(IEnumerable<ClassificationItemLink> links)
        {
            // A lookup returns an empty sequence for a missing key, so every client gets a loaded
            // collection, possibly empty. Links whose ObjectId matches no client are ignored.
            ILookup<int, ClassificationItemLink> byClient = links.ToLookup(x => x.ObjectId);
            foreach (ClientBO client in this)
            {
                // Each client gets a fresh collection with itself as parent (on ObjectId), filled
                // with its own links only.
                ClassificationItemLinkCollection own = new ClassificationItemLinkCollection(client, ClassificationItemLinkAttributes.ObjectId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byClient[client.Id]);
                own.Tracker.Resume();
                client.SetLoadedClassifications(own);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClientBO(Context.Storage);
        }
    }
}
