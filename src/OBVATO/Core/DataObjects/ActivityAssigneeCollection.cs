using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Assignees of activities; under an activity, its assignees.
    /// </summary>
    public class ActivityAssigneeCollection : BusinessObjectCollection<ActivityAssignee>
    {
        public ActivityAssigneeCollection(Context context = null) : base(context)
        {
        }

        public ActivityAssigneeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ActivityAssignee> InstanceCreator
        {
            get { return Singleton<ActivityAssigneeCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ActivityAssignee instance)
        {
            if (Parent is Activity)
                instance.Activity = (Activity)Parent;
        }

        /// <summary>
        /// The actors the items refer to, read in one query (only the attributes given, when given).
        /// </summary>
        public ActorCollection LoadRelatedActors(Enum[] attributes = null)
        {
            ActorCollection result = new ActorCollection(Context);
            int[] ids = this.Select(x => x.ActorId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In);
                if (attributes != null)
                    result.Query(attributes.Contains(StandardAttributes.Id) ? attributes : attributes.Concat(new Enum[] { StandardAttributes.Id }), criterion);
                else
                    result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the actor it refers to among those given, without reading it again.
        /// </summary>
        public void AssignActors(IEnumerable<Actor> items)
        {
            Dictionary<int, Actor> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ActivityAssignee item in this)
            {
                if (byId.TryGetValue(item.ActorId, out Actor found))
                    item.SetLoadedActor(found);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAActivityAssignee(Context.Storage);
        }
    }
}
