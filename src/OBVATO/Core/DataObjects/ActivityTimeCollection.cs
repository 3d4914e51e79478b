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
    /// Time entries; under an activity, its entries.
    /// </summary>
    public class ActivityTimeCollection : BusinessObjectCollection<ActivityTime>
    {
        public ActivityTimeCollection(Context context = null) : base(context)
        {
        }

        public ActivityTimeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ActivityTime> InstanceCreator
        {
            get { return Singleton<ActivityTimeCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ActivityTime instance)
        {
            if (Parent is Activity)
                instance.Activity = (Activity)Parent;
        }

        /// <summary>
        /// The activitys the items refer to, read in one query.
        /// </summary>
        public ActivityCollection LoadActivities()
        {
            ActivityCollection result = new ActivityCollection(Context);
            int[] ids = this.Select(x => x.ActivityId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(EventEntity.Activity, StandardAttributes.Id, ids, Criterion.Operators.In);
                result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the activity it refers to among those given, without reading it again.
        /// </summary>
        public void AssignActivities(IEnumerable<Activity> items)
        {
            Dictionary<int, Activity> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ActivityTime item in this)
            {
                if (byId.TryGetValue(item.ActivityId, out Activity found))
                    item.SetLoadedActivity(found);
            }
        }

        /// <summary>
        /// The actors the items refer to, read in one query.
        /// </summary>
        public ActorCollection LoadActors()
        {
            ActorCollection result = new ActorCollection(Context);
            int[] ids = this.Select(x => x.ActorId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In);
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
            foreach (ActivityTime item in this)
            {
                if (byId.TryGetValue(item.ActorId, out Actor found))
                    item.SetLoadedActor(found);
            }
        }

        /// <summary>
        /// The fees the items refer to, read in one query.
        /// </summary>
        public FeeCollection LoadFees()
        {
            FeeCollection result = new FeeCollection(Context);
            int[] ids = this.Select(x => x.FeeId.GetValueOrDefault()).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(BusinessEntity.Fee, StandardAttributes.Id, ids, Criterion.Operators.In);
                result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the fee it refers to among those given, without reading it again.
        /// </summary>
        public void AssignFees(IEnumerable<Fee> items)
        {
            Dictionary<int, Fee> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ActivityTime item in this)
            {
                if (byId.TryGetValue(item.FeeId.GetValueOrDefault(), out Fee found))
                    item.SetLoadedFee(found);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAActivityTime(Context.Storage);
        }
    }
}
