/*
 * Fills a list of TimeEntryModel rows for the days in SelectedDates, in two passes. The first pass
 * takes activity time entries whose billing date falls in the span; the second takes activities
 * with a leaf definition whose end time falls in the span or is unset. UserViewType decides whose
 * rows appear: the Office view applies no actor filter, while the other views restrict both passes
 * to the actor ids from GetVisibleActorIds. Related activities, matters and definitions are loaded
 * in batches and attached before the models are built, and only rows tied to a matter are kept.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class TimeEntryCollectionLoader
    {
        private OBVATO.Core.DataObjects.Context m_Context;

        public TimeEntryCollectionLoader(OBVATO.Core.DataObjects.Context context)
        {
            m_Context = context;
        }

        /// <summary>
        /// Must be set before Load. Office skips actor filtering, MyGroup adds colleagues and
        /// Section adds the office's employees.
        /// </summary>
        public EmployeeViewType UserViewType { get; set; }

        public IList<DateTime> SelectedDates { get; set; }

        /// <summary>
        /// SelectedDates must hold at least one date, or Min and Max throw on the empty sequence.
        /// Only the earliest and latest days matter. Example: if the 3rd and 5th of a month are
        /// selected, the span runs from the start of the 3rd up to, but not including, the start of
        /// the 6th, so the 4th is included too.
        /// </summary>
        public void Load(IList<TimeEntryModel> collection)
        {

            DateTime minimumDay = SelectedDates.Min().Date;
            DateTime maximumDay = SelectedDates.Max().Date;
            DateTime queryMaximum = maximumDay.AddDays(1);

            // The target list is cleared first, so the results replace its previous contents.
            collection.Clear();

            int[] actorIds = GetVisibleActorIds();
            // Activity time entries from matters
            var timeEntries = new ActivityTimeCollection(this.m_Context);
            // Time entries are ordered by id descending, so newer rows come first within this
            // pass.
            timeEntries.SortDescriptor.Add(EventEntity.ActivityTime, StandardAttributes.Id, SortOrder.Descending);

            Criteria timeEntriesCriteria = new Criteria();
            timeEntriesCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.BillingDate, minimumDay, Criterion.Operators.GreatherOrEqual));
            timeEntriesCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.BillingDate, queryMaximum, Criterion.Operators.LessThan));

            if (UserViewType != EmployeeViewType.Office)
                timeEntriesCriteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActorId, actorIds, Criterion.Operators.In));

            timeEntries.Load(timeEntriesCriteria);
            var activitiesFromTimes = timeEntries.LoadActivities();
            var mattersFromtimes = activitiesFromTimes.LoadMatters();
            activitiesFromTimes.AssignMatters(mattersFromtimes);
            var activityDefinitions = activitiesFromTimes.LoadActivityDefinitions();
            activitiesFromTimes.AssignActivityDefinitions(activityDefinitions);
            //Sync Activities and TimeEntries
            activitiesFromTimes.AssignTimeEntries(timeEntries);
            // Activities and time entries are linked in both directions, so each entry's Activity
            // (with its Matter) is set for the filter below.
            timeEntries.AssignActivities(activitiesFromTimes);
            var activities = from item in timeEntries where item.Activity != null && item.Activity.Matter != null select item;
            foreach (var timeEntry in activities)
                if (timeEntry != null) collection.Add(new TimeEntryModel(timeEntry));

            // Activity phases from matters
            int[] leafIds = new ActivityDefinitionCollection(this.m_Context).GetIds(StandardAttributes.Id, new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLeaf, true), true).ToArray();

            // With no leaf definitions, only the time entries from the first pass are returned.
            if (leafIds.Length == 0)
                return;

            // In the Office view this stays null and is never read. In other views, a visible
            // actor assigned to no activity ends the load after the first pass.
            int[] myActivityIds = UserViewType != EmployeeViewType.Office ? new ActivityAssigneeCollection(this.m_Context).GetIds(ActivityAssigneeAttributes.ActivityId, new Criterion(EventEntity.ActivityAssignee, ActivityAssigneeAttributes.ActorId, actorIds, Criterion.Operators.In), true).ToArray() : null;

            if (UserViewType != EmployeeViewType.Office && myActivityIds.Length == 0)
                return;

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, leafIds, Criterion.Operators.In));

            if (UserViewType != EmployeeViewType.Office)
                criteria.Add(new Criterion(EventEntity.Activity, StandardAttributes.Id, myActivityIds, Criterion.Operators.In));
            // The two groups bound EndTime from below and from above, and each also admits a null
            // EndTime, so open-ended activities are kept.
            Criteria dateCriteria = new Criteria();
            dateCriteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.EndTime, minimumDay, Criterion.Operators.GreatherOrEqual), Criteria.LogicalOperartors.Or);
            dateCriteria.Add(new Criterion(EventEntity.Activity, ActivityAttributes.EndTime, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);

            Criteria dateCriteria2 = new Criteria();
            dateCriteria2.Add(new Criterion(EventEntity.Activity, ActivityAttributes.EndTime, queryMaximum, Criterion.Operators.LessThan), Criteria.LogicalOperartors.Or);
            dateCriteria2.Add(new Criterion(EventEntity.Activity, ActivityAttributes.EndTime, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);

            criteria.Add(dateCriteria);
            criteria.Add(dateCriteria2);
            ActivityCollection list = new ActivityCollection(this.m_Context);
            list.Load(criteria);

            var matters = list.LoadMatters();
            list.AssignMatters(matters);
            var activitydefinitions = list.LoadActivityDefinitions();
            list.AssignActivityDefinitions(activitydefinitions);
            
            foreach (var item in from item in list where item.Matter != null select item)
                if (item != null) collection.Add(new TimeEntryModel(item));
        }

        /// <summary>
        /// Always includes the current user's actor id. The HashSet removes duplicates when the
        /// user also appears among colleagues or office employees.
        /// </summary>
        private int[] GetVisibleActorIds()
        {

            HashSet<int> set = new HashSet<int>();
            set.Add(this.m_Context.GetCurrentUserActorId());
            // MyGroup adds the actor id of each colleague linked to the current employee, loading
            // only the employees' ids and actor ids.
            if (UserViewType == EmployeeViewType.MyGroup)
            {
                int employeId = this.m_Context.GetCurrentUserEmployeeId();
                var colleagues = new ColleagueCollection(this.m_Context);
                colleagues.Load(new Criterion(BusinessEntity.Colleague, ColleagueAttributes.RelatedEmployeId, employeId, Criterion.Operators.Equal));

                var emploeyees = colleagues.LoadEmployees(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId });
                colleagues.AssignEmployees(emploeyees);
                foreach (var item in colleagues)
                    set.Add(item.EmployeeRef.ActorId);
            }
            else if (UserViewType == EmployeeViewType.Section)
            {
                // Section adds every employee of the current office. Without a current office,
                // only the user's own id is returned.
                var infoBureau = m_Context.GetCurrentInfoBureau();

                if (infoBureau != null)
                {
                    var employees = new EmployeeCollection(m_Context);
                    // The ids come back directly from GetIds; the Count check looks at the
                    // returned list, not the collection object.
                    List<int> list = employees.GetIds(EmployeeAttributes.ActorId, new Criterion(BusinessEntity.Employee, EmployeeAttributes.InfoBureauId, infoBureau.Id, Criterion.Operators.Equal), true);
                    if (list != null && list.Count > 0)
                    {
                        set.AddRange(list);
                    }

                }

            }
            return set.ToArray();
        }

    }
}
