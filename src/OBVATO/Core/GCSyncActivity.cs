using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Utilities.Logging;
using OBVATO.Core.GoogleCalendar;
using OBVATO.Utilities.Extensions;
using OBVATO.Licensing;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Classes;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    /// <summary>
    ///     synchronizes the Activity Calendar to Google Calendar.
    /// </summary>
    public class GCSyncActivity : IRegister
    {
        /// <summary>
        /// Created on first use by the Log property, so the empty constructor needs no setup.
        /// </summary>
        private Logger m_logger;


        #region c'tor

        /// <summary>
        /// Kept parameterless so the instance can be created generically before Register is called.
        /// </summary>
        public GCSyncActivity()
        {
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        ///     Register itself on the event bus.
        /// </summary>
        public void Register()
        {
            // A failure to subscribe is only logged, so the application keeps starting but
            // activities are then never synchronized.
            try
            {
                // CanHandle runs first as a filter; Process is only invoked for events it
                // accepted.
                Singleton<EventBus>.Instance.Subscribe<ActivitySavedEvent>(Process, CanHandle);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Holds the result of the last Process call only; each new event overwrites it.
        /// </summary>
        public bool GoogleCalendarSyncFailed
        {
            get; set;
        }

        /// <summary>
        /// checks if the event can be handled.
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        protected bool CanHandle(BusinessObjectSavedEvent ev)
        {
            // Any other event type, or an event without an activity, is rejected here, so Process
            // may assume a non-null SavedActivity.
            if (ev is ActivitySavedEvent activityEvent && activityEvent.SavedActivity != null)
            {
                Activity act = activityEvent.SavedActivity;
                Context context = act.Context;

                // Bulk imports and migrations must not create calendar events for every imported
                // activity.
                if (context.IsImportOrMigration())
                    return false;

                // A missing definition counts as not synchronizable.
                var canBeSynchronized = act.Definition != null && act.Definition.CanBeSynchWithClientMail;

                //synch only if is defined on the  activity definition
                if (!canBeSynchronized)
                    return false;


                //check it google calendar module is enable and licensed
                GoogleCalendarModule module = GoogleCalendarModule.GetGoogleCalendarModule(context);
                // Null when there is no context or the module failed to initialize, e.g. missing
                // license or credentials.
                if (module == null)
                    return false;

                // The license is checked again here as well as in Initialize, so a module cached
                // in the context is not used once the right is gone.
                if (!LicensingRights.IsAllowed("GOOCAL", context: context).Successful)
                    return false;

                //check for calendar id
                if (string.IsNullOrEmpty(module.GetCalendarId()))
                    return false;

                // All preconditions hold: the activity is enabled, the module is licensed and a
                // calendar id is configured.
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Process the request to sychronize the activity to Google Calendar.
        /// </summary>
        /// <param name="activityEvent">The event.</param>
        private void Process(ActivitySavedEvent activityEvent)
        {
            Activity activity = activityEvent.SavedActivity;
            Context context = activityEvent.SavedActivity.Context;

            //synch google calendar...

            if (activity == null || context == null || !activityEvent.SyncToGoogleCalendar)
                return;

            // The parent is synchronized first; children are only attempted after it succeeded.
            GoogleCalendarSyncFailed = !GCHelper.SyncGoogleCalendar(activity);

            if(!GoogleCalendarSyncFailed)
            {
                // Children are synchronized one by one, and the first failure stops the rest.
                foreach (Activity childActivity in activity.Children)
                {
                    GoogleCalendarSyncFailed = !GCHelper.SyncGoogleCalendar(childActivity);
                    // only try to sync all if it worked with the first one
                    if(GoogleCalendarSyncFailed)
                        break;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the <see cref="Logger" /> instance.
        /// </summary>
        /// <value>
        ///     The <see cref="Logger" /> instance.
        /// </value>
        private Logger Log
        {
            // Created lazily on first access.
            get { return m_logger ?? (m_logger = Logger.GetLogger("GCSyncActivity")); }
        }

    }
}
