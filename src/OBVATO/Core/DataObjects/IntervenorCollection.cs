/*
 * Holds intervenors, either free or under a matter, and offers three Load/Assign pairs that avoid
 * one query per intervenor. A Load method reads the related rows for every intervenor in one query
 * and returns them. The matching Assign method then hands each intervenor its share. Load alone
 * changes no intervenor, so its result must be passed to Assign. Load should run only once the
 * collection is filled, because it reads the current items' ids.
 */
using System;
using OBVATO.Core.Filter;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Intervenors; under a matter, those taking part in it.
    /// </summary>
    public class IntervenorCollection : BusinessObjectCollection<Intervenor>
    {
        public IntervenorCollection(Context context = null) : base(context)
        {
        }

        public IntervenorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Intervenor> InstanceCreator
        {
            get { return Singleton<IntervenorCreator>.Instance; }
        }

        /// <summary>
        /// An intervenor read under its matter refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Intervenor instance)
        {
            // Only a Matter parent is assigned, and the type test guards the cast; under any other
            // parent the item's Matter is left as its own attributes give it.
            if (Parent is Matter)
                instance.Matter = (Matter)Parent;
        }

        #region Bulk load

        /// <summary>
        /// The classification links (roles) of all the intervenors, read in one query.
        /// </summary>
        public ClassificationItemLinkCollection LoadRelatedClassifications(IEnumerable<Enum> attributes = null)
        {
            // The intervenors' ClassId values are passed against ObjectClassId along with their
            // Ids against ObjectId, because an ObjectId alone could match links that belong to
            // other kinds of object.
            return RelatedObjectsLoader.Load<ClassificationItemLinkCollection, ClassificationItemLink>(new ClassificationItemLinkCollection(Context), ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId, this.Select(x => x.Id), attributes, ClassificationItemLinkAttributes.ObjectClassId, this.Select(x => x.ClassId));
        }

        public void AssignClassifications(IEnumerable<ClassificationItemLink> links)
        {
            // ObjectId is the key that ties each link to an intervenor Id. Each intervenor gets a
            // new ClassificationItemLinkCollection of its own, built with assignParentTracker
            // false, and receives it through SetLoadedClassifications.
            RelatedObjectsLoader.Assign(this, links, x => x.ObjectId, x => new ClassificationItemLinkCollection(x, ClassificationItemLinkAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedClassifications(c));
        }

        /// <summary>
        /// The actors of all the intervenors, read in one query.
        /// </summary>
        public ActorCollection LoadRelatedActors(IEnumerable<Enum> attributes = null)
        {
            // The ids come from each intervenor's ActorId, not its Id, because the actor rows are
            // matched on their own StandardAttributes.Id.
            return RelatedObjectsLoader.Load<ActorCollection, Actor>(new ActorCollection(Context), BusinessEntity.Actor, StandardAttributes.Id, this.Select(x => x.ActorId), attributes);
        }

        public void AssignActors(IEnumerable<Actor> actors)
        {
            // Grouping by Id before ToDictionary keeps the first actor of each id, so a list with
            // duplicates does not throw as a plain ToDictionary would. For example, actors with
            // ids 5, 5 and 8 give a two-entry dictionary.
            Dictionary<int, Actor> byId = actors.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (Intervenor intervenor in this)
            {
                Actor actor;
                // An intervenor whose ActorId is not among the loaded actors keeps its Actor
                // untouched.
                if (byId.TryGetValue(intervenor.ActorId, out actor))
                {
                    // The intervenor's tracker is paused only around the setter, so the loaded
                    // actor is assigned while tracking is paused, and tracking resumes for any
                    // later edit.
                    intervenor.Tracker.Pause();
                    intervenor.Actor = actor;
                    intervenor.Tracker.Resume();
                }
            }
        }

        /// <summary>
        /// The relations of all the intervenors, read in one query.
        /// </summary>
        public IntervenorRelationCollection LoadRelatedRelations(IEnumerable<Enum> attributes = null)
        {
            // Relations are matched on IntervenorId, their link back to an intervenor, against the
            // Ids of the intervenors in this collection.
            return RelatedObjectsLoader.Load<IntervenorRelationCollection, IntervenorRelation>(new IntervenorRelationCollection(Context), MatterEntity.IntervenorRelation, IntervenorRelationAttributes.IntervenorId, this.Select(x => x.Id), attributes);
        }

        public void AssignRelations(IEnumerable<IntervenorRelation> relations)
        {
            // Each intervenor gets a new IntervenorRelationCollection, keyed by IntervenorId and
            // built with assignParentTracker false, and receives it through SetLoadedRelations.
            RelatedObjectsLoader.Assign(this, relations, x => x.IntervenorId, x => new IntervenorRelationCollection(x, IntervenorRelationAttributes.IntervenorId, false, Context), (x, c) => x.SetLoadedRelations(c));
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIntervenor(Context.Storage);
        }
    }
}
