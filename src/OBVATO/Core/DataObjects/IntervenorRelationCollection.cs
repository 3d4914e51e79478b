/*
 * Holds intervenor relations and loads in bulk what they point to: their classification links and
 * the actors at the other end of each relation. As in IntervenorCollection, each Load method reads
 * for all items in one query. Its result must be passed to the matching Assign method, which is
 * the only step that changes the relations. Items read under an Intervenor parent get that parent
 * set directly.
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
    /// Intervenor relations; under an intervenor, its own.
    /// </summary>
    public class IntervenorRelationCollection : BusinessObjectCollection<IntervenorRelation>
    {
        public IntervenorRelationCollection(Context context = null) : base(context)
        {
        }

        public IntervenorRelationCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<IntervenorRelation> InstanceCreator
        {
            get { return Singleton<IntervenorRelationCreator>.Instance; }
        }

        /// <summary>
        /// A relation read under its intervenor refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(IntervenorRelation instance)
        {
            // Only an Intervenor parent is assigned; under any other parent the item's Intervenor
            // is left as its own attributes give it.
            if (Parent is Intervenor)
                instance.Intervenor = (Intervenor)Parent;
        }

        #region Bulk load

        /// <summary>
        /// The classification links (kinds) of all the relations, read in one query.
        /// </summary>
        public ClassificationItemLinkCollection LoadRelatedClassifications(IEnumerable<Enum> attributes = null)
        {
            // ClassId is passed against ObjectClassId together with the Ids, so that only links
            // belonging to this kind of object are matched, not links of other kinds that carry
            // the same numeric id.
            return RelatedObjectsLoader.Load<ClassificationItemLinkCollection, ClassificationItemLink>(new ClassificationItemLinkCollection(Context), ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId, this.Select(x => x.Id), attributes, ClassificationItemLinkAttributes.ObjectClassId, this.Select(x => x.ClassId));
        }

        public void AssignClassifications(IEnumerable<ClassificationItemLink> links)
        {
            RelatedObjectsLoader.Assign(this, links, x => x.ObjectId, x => new ClassificationItemLinkCollection(x, ClassificationItemLinkAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedClassifications(c));
        }

        /// <summary>
        /// The actors the relations lead to, read in one query.
        /// </summary>
        public ActorCollection LoadRelatedActors(IEnumerable<Enum> attributes = null)
        {
            // The actor ids come from each relation's RelatedToId, the far end of the relation,
            // not from the relation's own Id.
            return RelatedObjectsLoader.Load<ActorCollection, Actor>(new ActorCollection(Context), BusinessEntity.Actor, StandardAttributes.Id, this.Select(x => x.RelatedToId), attributes);
        }

        public void AssignActors(IEnumerable<Actor> actors)
        {
            // A duplicate actor id keeps its first entry, so ToDictionary never sees a repeated
            // key.
            Dictionary<int, Actor> byId = actors.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (IntervenorRelation relation in this)
            {
                Actor actor;
                // A relation whose RelatedToId is missing from the list keeps RelatedTo unchanged;
                // a match is assigned while the relation's tracker is paused.
                if (byId.TryGetValue(relation.RelatedToId, out actor))
                {
                    relation.Tracker.Pause();
                    relation.RelatedTo = actor;
                    relation.Tracker.Resume();
                }
            }
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIntervenorRelation(Context.Storage);
        }
    }
}
