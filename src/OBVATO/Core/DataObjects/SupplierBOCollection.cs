using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Supplier records; under an actor, its supplier records.
    /// </summary>
    public class SupplierBOCollection : BusinessObjectCollection<SupplierBO>
    {
        public SupplierBOCollection(Context context = null) : base(context)
        {
        }

        public SupplierBOCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<SupplierBO> InstanceCreator
        {
            get { return Singleton<SupplierBOCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(SupplierBO instance)
        {
            if (Parent is Actor)
                instance.Actor = (Actor)Parent;
        }

        /// <summary>
        /// The actors of all the suppliers, read in one query.
        /// </summary>
        public ActorCollection LoadActors()
        {
            ActorCollection actors = new ActorCollection(Context);
            int[] ids = this.Select(x => x.ActorId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
                actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return actors;
        }

        /// <summary>
        /// Gives each supplier its actor among those given, without reading it again.
        /// </summary>
        public void AssignActors(IEnumerable<Actor> actors)
        {
            Dictionary<int, Actor> byId = actors.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (SupplierBO supplier in this)
            {
                if (byId.TryGetValue(supplier.ActorId, out Actor actor))
                    supplier.SetLoadedActor(actor);
            }
        }

        /// <summary>
        /// The classification links of all the suppliers, read in one query.
        /// </summary>
        public ClassificationItemLinkCollection LoadRelatedClassifications()
        {
            ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId, ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(SupplierBO)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                links.Load(criteria);
            }
            return links;
        }

        /// <summary>
        /// Gives each supplier its links among those given, without reading them again.
        /// </summary>
        public void AssignClassifications(IEnumerable<ClassificationItemLink> links)
        {
            ILookup<int, ClassificationItemLink> bySupplier = links.ToLookup(x => x.ObjectId);
            foreach (SupplierBO supplier in this)
            {
                ClassificationItemLinkCollection own = new ClassificationItemLinkCollection(supplier, ClassificationItemLinkAttributes.ObjectId, false, Context);
                own.Tracker.Pause();
                own.AddRange(bySupplier[supplier.Id]);
                own.Tracker.Resume();
                supplier.SetLoadedClassifications(own);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DASupplierBO(Context.Storage);
        }
    }
}
