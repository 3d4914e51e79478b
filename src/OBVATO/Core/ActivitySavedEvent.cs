/*
 * Represents an event raised after an activity is saved, carrying the activity, its saved state
 * and its changes through the base event. At construction it decides whether the save should be
 * pushed to Google Calendar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core
{
    public class ActivitySavedEvent : BusinessObjectSavedEvent
    {
        public ActivitySavedEvent(Activity activity, SavedState state, IReadOnlyDictionary<Enum, Change> changes) : base(activity, state, changes)
        {
            this.SyncToGoogleCalendar = CanSyncToGoogleCalendar(activity);
        }

        public Activity SavedActivity
        {
            get { return BusinessObject.CastTo<Activity>(); }
        }

        public bool SyncToGoogleCalendar { get; set; }

        /// <summary>
        /// Checks are applied in order. Sync is refused if the definition is missing or not
        /// syncable. Deletions always sync. New activities sync unless they are created already
        /// Done or Canceled. Existing activities sync when assignees changed or when description,
        /// start, end, location or all-day changed. For example, an existing activity with only its
        /// location edited returns true.
        /// </summary>
        private bool CanSyncToGoogleCalendar(Activity activity)
        {
            if (activity.Definition == null || !activity.Definition.CanBeSynchWithClientMail)
            {
                return false;
            }

            if (activity.IsDeleted)
            {
                return true;
            }

            if (activity.IsNew
                && activity.ActivityState != null
                && (activity.ActivityState.SystemId == ActivityStatusIds.Done || activity.ActivityState.SystemId == ActivityStatusIds.Canceled))
            {
                return false;
            }

            if (activity.IsNew)
            {
                return true;
            }

            if (activity.Assignees.Tracker.IsDirty)
            {
                return true;
            }

            var activityChanges = activity.Tracker.CastTo<BOChangeTracker>().Changes;
            Enum[] releventEnums = new Enum[]
            {
                ActivityAttributes.Description,
                ActivityAttributes.StartTime,
                ActivityAttributes.EndTime,
                ActivityAttributes.Location,
                ActivityAttributes.AllDay
            };
            // A null change dictionary makes the comparison false, so no sync occurs.
            return activityChanges?.Keys.Any(x => releventEnums.Contains(x)) == true;
        }
    }
}
