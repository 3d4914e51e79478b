/*
 * Wraps a planning's activities as activity models, sorted by start time and then id. New items
 * are tied to the owning planning and to a matter given at construction. Its error text appends,
 * after the base collection errors, the validation errors of each activity's direct children.
 */
using System.Linq;

using OBVATO.Core.DataObjects;


namespace OBVATO.Business.Model
{
    public class PlanningActivityCollectionModel : BusinessObjectCollectionModel<ActivityModel, Core.DataObjects.Activity>
    {
        private Matter m_Matter;

        public PlanningActivityCollectionModel(ActivityCollection activities, Matter matter)
            : base(activities)
        {
            // The matter is stored before the collection is filled, so it is already set if
            // SetCollectionParent runs during that fill.
            m_Matter = matter;

            InitializeCollection();
        }

        protected override void DoInitializeCollection()
        {
            // The ordering applies to this enumeration only; the source collection keeps its own
            // order. Activities with equal start times fall back to ascending id, so ids 7 and 3
            // both starting at 09:00 come out as 3, then 7.
            foreach (OBVATO.Core.DataObjects.Activity activity in m_SourceCollection.OrderBy(x => x.StartTime).ThenBy(x => x.Id))
            {
                ActivityModel activityModel = CreateItem(activity);

                if (activityModel != null)
                {
                    Add(activityModel);
                }
            }
        }

        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string strMsg = base.GetCollectionErrorMsg(separator, errorLevel);

            // Trimming strips leading and trailing whitespace from the base text before child
            // messages are appended.
            strMsg = strMsg.Trim();

            //Add all validation error msg for each activitychilds
            foreach (Activity parentActivity in m_SourceCollection)
            {
                // Only one level of children is visited. A child with two errors adds a line
                // naming it in quotes, then its two messages on separate lines.
                foreach (Activity activityChild in parentActivity.Children)
                {
                    string[] errorMsgs = activityChild.ValidationManager.GetErrorMessages();

                    if (errorMsgs.Count() > 0)
                    {
                        strMsg += System.Environment.NewLine + Core.CoreStrings.ActivityClassTypeName + "\"" + activityChild.Description + "\"";
                        strMsg += System.Environment.NewLine + string.Join(System.Environment.NewLine, errorMsgs);
                    }
                }
            }
            
            return strMsg;
        }

        /// <summary>
        /// Get the collection Planning 
        /// </summary>
        public Planning Planning
        {
            get
            {
                ActivityCollection activityCollection = m_SourceCollection as ActivityCollection;

                if (activityCollection != null)
                {
                    // Null when the source is not an ActivityCollection or its parent is not a
                    // Planning.
                    return activityCollection.Parent as Planning;
                }

                return null;

            }
        }

        protected override ActivityModel CreateItem(OBVATO.Core.DataObjects.Activity sourceItem)
        {
            return new ActivityModel(sourceItem);
        }

        protected override OBVATO.Core.DataObjects.Activity GetSourceItem(ActivityModel item)
        {
            return item.Activity;
        }

        public override string Name
        {
            get { return ModelStrings.PlanningActivityCollectionModelName; }
        }

        protected override void SetCollectionParent(ActivityModel item)
        {
            ActivityCollection activityCollection = m_SourceCollection as ActivityCollection;

            if (activityCollection != null)
            {
                Planning planning = activityCollection.Parent as Planning;

                // The activity is left unchanged unless the source collection's parent is a
                // Planning; when it is, the activity gets that planning and the stored matter.
                if (planning != null)
                {
                    Activity activity = item.Activity;

                    activity.Planning = planning;
                    activity.Matter = m_Matter;
                }
            }
        }
    }
}
