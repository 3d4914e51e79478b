using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Core.Events
{
    /// <summary>
    /// Event fired by name at a hook point. It carries the context and optional parameters.
    /// </summary>
    public class HookEvent : IEvent
    {
        public HookEvent(string eventName, Context context, HookEventParams eventParams)
        {
            // A blank or whitespace-only name is rejected as well as null. eventParams may be
            // null.
            if (string.IsNullOrWhiteSpace(eventName))
                throw new ArgumentNullException("eventName");

            if (context == null)
                throw new ArgumentNullException("context");
            
            EventName = eventName;
            Context = context;
            EventParams = eventParams;
        }

        public string EventName
        {
            get;
            private set;
        }

        public Context Context
        {
            get;
            private set;
        }

        public HookEventParams EventParams
        {
            get;
            private set;
        }
    }

    public class HookEventParams
    {
        /// <summary>
        /// The matter the hook concerns.
        /// </summary>
        public int MatterId 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Matter activity is about to be saved to database, but the activity.Save was not yet called by client code.
        /// </summary>
        /// <remarks>
        /// This action is allowed to cancel the save.
        /// Call activity.Save() in the client, then the action to perform the final fetch of the matter.
        /// You are allowed to edit the activity.
        /// </remarks>
        public Action<Activity, System.ComponentModel.CancelEventArgs> PreviewSaveActivity
        {
            get;
            set;
        }
        /// <summary>
        /// Matter activity was just saved (inserted or updated) to the database.
        /// </summary>
        /// <remarks>
        /// Not allowed to edit the activity, as it has already been persisted.
        /// The action should be used to save additional info about the activity in the database.
        /// </remarks>
        public Action<Activity, Status> OnSaveActivity
        {
            get;
            set;
        }
    }

    public class IntervenorHookEventParams : HookEventParams
    {
        /// <summary>
        /// Arrays of actor ids, split by what happened to each intervenor. Any of them may be null
        /// when unset.
        /// </summary>
        public int[] AddedIntervenorActorIds { get; set; }
        public int[] UpdatedIntervenorActorIds { get; set; }
        public int[] RemovedIntervenorActorIds { get; set; }
    }

    public class ActivityHookEventParams : HookEventParams
    {
        public int ActivityId { get; set; }
        /// <summary>
        /// A raw integer status code, stored as given.
        /// </summary>
        public int ChangeStatus { get; set; }
    }
}
