using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Plannings; under a matter, its plannings.
    /// </summary>
    public class PlanningCollection : BusinessObjectCollection<Planning>
    {
        public PlanningCollection(Context context = null) : base(context)
        {
        }

        public PlanningCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Planning> InstanceCreator
        {
            get { return Singleton<PlanningCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Planning instance)
        {
            if (Parent is Matter)
                instance.Matter = (Matter)Parent;
        }

        /// <summary>
        /// The activities of all the plannings, read in one query: with attributes, only those
        /// (and the planning id) are read.
        /// </summary>
        public ActivityCollection LoadActivities(Enum[] attributes = null)
        {
            ActivityCollection activities = new ActivityCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (!ids.Any())
                return activities;

            Criterion criterion = new Criterion(EventEntity.Activity, ActivityAttributes.PlanningId, ids, Criterion.Operators.In);
            if (attributes == null)
            {
                activities.Load(criterion);
            }
            else
            {
                List<Enum> read = attributes.ToList();
                if (!read.Contains(ActivityAttributes.PlanningId))
                    read.Add(ActivityAttributes.PlanningId);
                if (!read.Contains(StandardAttributes.Id))
                    read.Add(StandardAttributes.Id);
                activities.Query(read, criterion);
            }
            return activities;
        }

        /// <summary>
        /// Gives each planning its activities among those given, without reading them again.
        /// </summary>
        public void AssignActivities(IEnumerable<Activity> activities)
        {
            ILookup<int?, Activity> byPlanning = activities.ToLookup(x => x.PlanningId);
            foreach (Planning planning in this)
            {
                ActivityCollection own = new ActivityCollection(planning, ActivityAttributes.PlanningId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byPlanning[planning.Id]);
                own.Tracker.Resume();
                planning.SetLoadedActivities(own);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAPlanning(Context.Storage);
        }
    }
}
