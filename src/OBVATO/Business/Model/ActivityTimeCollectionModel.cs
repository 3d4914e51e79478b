using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The time entries of an activity, one ActivityTimeModel an entry.
    /// </summary>
    public class ActivityTimeCollectionModel : BusinessObjectCollectionModel<ActivityTimeModel, ActivityTime>
    {
        public ActivityTimeCollectionModel(ActivityTimeCollection times)
            : base(times)
        {
            InitializeCollection();
        }

        protected override ActivityTimeModel CreateItem(ActivityTime sourceItem)
        {
            return new ActivityTimeModel(sourceItem);
        }

        protected override ActivityTime GetSourceItem(ActivityTimeModel item)
        {
            return item.ActivityTime;
        }

        public override string Name
        {
            get { return ModelStrings.ActivityTimeCollectionModelName; }
        }

        /// <summary>
        /// An entry added here belongs to the activity that owns the entries.
        /// </summary>
        protected override void SetCollectionParent(ActivityTimeModel item)
        {
            var times = m_SourceCollection as ActivityTimeCollection;
            var activity = times != null ? times.Parent as Activity : null;
            if (activity != null && item.ActivityTime.Activity == null)
                item.ActivityTime.Activity = activity;
        }
    }
}
