/*
 * Binds an ActivityAssigneeCollection to a collection of item models. It creates one model per
 * assignee record and maps each model back to its record through the item's Assignee.
 * SetCollectionParent links an item's record to the activity that owns the source collection. The
 * constructor calls InitializeCollection only after the base constructor has run with the source
 * collection.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class ActivityAssigneeCollectionModel : BusinessObjectCollectionModel<ActivityAssigneeCollectionItemModel, ActivityAssignee>
    {
        public ActivityAssigneeCollectionModel(ActivityAssigneeCollection assignees)
            : base(assignees)
        {
            InitializeCollection();
        }

        protected override ActivityAssigneeCollectionItemModel CreateItem(ActivityAssignee sourceItem)
        {
            return new ActivityAssigneeCollectionItemModel(sourceItem);
        }

        protected override ActivityAssignee GetSourceItem(ActivityAssigneeCollectionItemModel item)
        {
            return item.Assignee;
        }

        public override string Name
        {
            get { return ModelStrings.ActivityAssigneeCollectionModelName; }
        }

        /// <summary>
        /// The item's Activity is set only when the source is an ActivityAssigneeCollection whose
        /// Parent is an Activity; in any other case the item is left as it was.
        /// </summary>
        protected override void SetCollectionParent(ActivityAssigneeCollectionItemModel item)
        {
            ActivityAssigneeCollection assignees = m_SourceCollection as ActivityAssigneeCollection;
            if (assignees != null)
            {
                Activity activity = assignees.Parent as Activity;
                if (activity != null)
                {
                    ActivityAssignee asignee = item.Assignee;
                    asignee.Activity = activity;
                }
            }
        }
    }
}
