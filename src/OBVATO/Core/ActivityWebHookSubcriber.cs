/*
 * Listens for saved-activity events on the event bus and runs the hook attached to the activity
 * definition's ActivityChangesHookDef. Process drops events from import or migration contexts,
 * inactive hooks, and save states the hook has not opted into. It then builds the hook through
 * EventHookFactory and executes it with an ActivityChanges HookEvent carrying the activity id,
 * matter id and change status. Nothing is received until Register has been called.
 */
using System;
using OBVATO.Core.Events;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core
{
    public class ActivityWebHookSubcriber : EventSubscriber, DataObjects.IRegister
    {
        private Logger m_logger;

        public ActivityWebHookSubcriber()
        {
        }

        /// <summary>
        /// A subscription failure is logged and swallowed, which leaves this subscriber without any
        /// event feed.
        /// </summary>
        public void Register()
        {
            try
            {
                Singleton<EventBus>.Instance.Subscribe<ActivitySavedEvent>(this.Process);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void Process(ActivitySavedEvent activitySavedEvent)
        {
            if (activitySavedEvent == null || activitySavedEvent.CastTo<ActivitySavedEvent>().SavedActivity == null)
            {
                return;
            }

            var activity = activitySavedEvent.CastTo<ActivitySavedEvent>().SavedActivity;
            var context = activity.Context;

            // Saves that happen during imports or migrations never trigger the hook.
            if (context.IsImportOrMigration())
            {
                return;
            }

            if (activity.Definition == null || activity.Definition.ActivityChangesHookDef == null || !activity.Definition.ActivityChangesHookDef.IsActive)
            {
                return;
            }

            if (!CanProcess(activitySavedEvent.State, activity.Definition.ActivityChangesHookDef))
            {
                return;
            }

            // The factory returns null when no creator is registered for the definition's metadata
            // type, and in that case the event is ignored.
            var hook = Singleton<EventHookFactory>.Instance.Create(activity.Definition.ActivityChangesHookDef);
            if (hook == null)
            {
                return;
            }

            // The status returned by the hook is not checked.
            hook.Execute(activity.Definition.ActivityChangesHookDef, CreateEventParams(activitySavedEvent, activity, context));
        }

        private static HookEvent CreateEventParams(ActivitySavedEvent activitySavedEvent, DataObjects.Activity activity, DataObjects.Context context)
        {
            // ChangeStatus shifts SavedState by one, so the enum value 0 is sent as 1, 1 as 2, and
            // so on.
            return new HookEvent(EventNames.ActivityChanges, context, new Events.ActivityHookEventParams()
            {
                ActivityId = activity.Id,
                MatterId = activity.MatterId,
                ChangeStatus = (int)activitySavedEvent.State + 1 //SavedState is 0 based
            });
        }

        /// <summary>
        /// Maps Created, Updated and Deleted to the hook's OnCreate, OnModify and OnDelete flags.
        /// Any other state yields false.
        /// </summary>
        private bool CanProcess(DataObjects.SavedState state, Core.WebHookDef activityChangesHookDef)
        {
            bool canProcess = false;
            switch(state)
            {
                case DataObjects.SavedState.Created:
                    canProcess = activityChangesHookDef.OnCreate;
                    break;
                case DataObjects.SavedState.Updated:
                    canProcess = activityChangesHookDef.OnModify;
                    break;
                case DataObjects.SavedState.Deleted:
                    canProcess = activityChangesHookDef.OnDelete;
                    break;
            }

            return canProcess;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("ActivityWebHookSubcriber");
                }

                return m_logger;
            }
        }
    }
}
