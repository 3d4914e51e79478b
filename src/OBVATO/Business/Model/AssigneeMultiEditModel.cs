using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The assignees of several activities edited at once: one item per actor assigned to any of
    /// them. SynchAssignees writes the changes into the activities: a removed assignee leaves them,
    /// a changed one is replaced, an added one is given to each of them.
    /// </summary>
    public class AssigneeMultiEditModel : JCBaseModel
    {
        private readonly ObservableItemCollection<AssigneeMultiEditItemModel> m_Items = new ObservableItemCollection<AssigneeMultiEditItemModel>();

        public AssigneeMultiEditModel(Context context, int[] activityIds)
        {
            Context = context;
            ActivityIds = activityIds ?? new int[0];
        }

        public Context Context { get; private set; }

        public int[] ActivityIds { get; private set; }

        public ObservableItemCollection<AssigneeMultiEditItemModel> Items
        {
            get { return m_Items; }
        }

        /// <summary>
        /// The items again from the stored activities: their assignees, each actor once.
        /// </summary>
        public void InitializeAssignees()
        {
            m_Items.Clear();
            if (ActivityIds.Length == 0)
                return;

            ActivityCollection activities = new ActivityCollection(Context);
            activities.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, ActivityIds, Criterion.Operators.In));
            IEnumerable<ActivityAssignee> assignees = activities.SelectMany(x => x.Assignees.Where(y => !y.IsDeleted));
            foreach (IGrouping<int, ActivityAssignee> assignee in assignees.GroupBy(x => x.ActorId))
            {
                Actor actor = assignee.First().Actor;
                m_Items.Add(new AssigneeMultiEditItemModel
                {
                    OriginalAssigneeActorId = assignee.Key,
                    NewAssigneeActorId = assignee.Key,
                    AssigneeActorName = actor != null ? actor.DisplayName : null
                });
            }
        }

        /// <summary>
        /// Whether an added assignee, or the new actor of a changed one, is not a reference person
        /// of the matter of one of the activities.
        /// </summary>
        public bool HasAssigneesNotInvolvedInMatter()
        {
            List<Tuple<int, int>> changed = m_Items
                .Where(x => !x.Deleted && x.OriginalAssigneeActorId.HasValue && x.NewAssigneeActorId.HasValue)
                .Select(x => new Tuple<int, int>(x.OriginalAssigneeActorId.Value, x.NewAssigneeActorId.Value)).ToList();
            int[] added = m_Items
                .Where(x => !x.Deleted && !x.OriginalAssigneeActorId.HasValue && x.NewAssigneeActorId.HasValue)
                .Select(x => x.NewAssigneeActorId.Value).ToArray();
            return BTActivity.AssigneetoTransferNotInvolvedInMatter(ActivityIds, changed, added, Context);
        }

        /// <summary>
        /// Writes the items into the activities (not saved): removed and changed assignees first,
        /// then the added ones; an actor is never assigned twice to an activity.
        /// </summary>
        public void SynchAssignees(IEnumerable<Activity> activities)
        {
            foreach (Activity activity in activities)
            {
                foreach (AssigneeMultiEditItemModel item in m_Items.Where(x => x.OriginalAssigneeActorId.HasValue))
                {
                    ActivityAssignee assignee = activity.Assignees.FirstOrDefault(x => !x.IsDeleted && x.ActorId == item.OriginalAssigneeActorId.Value);
                    if (assignee == null)
                        continue;
                    if (item.Deleted || !item.NewAssigneeActorId.HasValue)
                        activity.Assignees.Remove(assignee);
                    else if (item.NewAssigneeActorId != item.OriginalAssigneeActorId)
                    {
                        if (activity.Assignees.Any(x => !x.IsDeleted && x.ActorId == item.NewAssigneeActorId.Value))
                            activity.Assignees.Remove(assignee);
                        else
                            assignee.ActorId = item.NewAssigneeActorId.Value;
                    }
                }

                foreach (AssigneeMultiEditItemModel item in m_Items.Where(x => !x.OriginalAssigneeActorId.HasValue && !x.Deleted && x.NewAssigneeActorId.HasValue))
                {
                    if (!activity.Assignees.Any(x => !x.IsDeleted && x.ActorId == item.NewAssigneeActorId.Value))
                        activity.Assignees.Add(new ActivityAssignee(Context) { Activity = activity, ActorId = item.NewAssigneeActorId.Value });
                }
            }
        }
    }
}
