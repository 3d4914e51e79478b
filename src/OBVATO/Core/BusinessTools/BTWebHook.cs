/*
 * Turns a HookEvent into a WebHookData envelope stamped with the current UTC time and the
 * context's entity key. Its Data payload is chosen by the runtime type of the event parameters.
 * Intervenor and activity parameters get their own payloads carrying the changed ids, and any
 * other parameter type yields only the matter id. GetFakeParameters builds sample parameters with
 * fixed ids for a given event name.
 */
namespace OBVATO.Core.BusinessTools
{
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Events;
    using System;

    public static class BTWebHook
    {
        /// <summary>
        /// Create a WebHookData based on the hook event.
        /// </summary>
        /// <param name="hookEvent">HookEvent</param>
        /// <param name="isTest">Define if is a test.</param>
        /// <returns>WebHookData</returns>
        public static WebHookData CreateWebHookData(HookEvent hookEvent, bool isTest = false)
        {
            // EventTimestampUTC is taken when this envelope is built.
            return new WebHookData
            {
               EventName = hookEvent.EventName,
               EventTimestampUTC = DateTime.UtcNow,
               EntityKey = hookEvent.Context.GetEntityKey(),
               IsTest = isTest,
               Data = GetSpecificData(hookEvent)
            };
        }

        /// <summary>
        /// Gets the specific data based on the hook event
        /// </summary>
        /// <param name="hookEvent">HookEvent</param>
        /// <returns>Specific data</returns>
        private static object GetSpecificData(HookEvent hookEvent)
        {
            // The runtime type of the parameters picks the payload. Each helper is reached only
            // after its is check succeeds, so its as cast does not yield null.
            if(hookEvent.EventParams is IntervenorHookEventParams)
            {
                return CreateIntervenorData(hookEvent);
            }
            else if(hookEvent.EventParams is ActivityHookEventParams)
            {
                return CreateActivityData(hookEvent);
            }

            // Nothing specific
            return new MatterWebHookData
            {
                MatterId = hookEvent.EventParams.MatterId
            };
        }

        /// <summary>
        /// Create intervenor data
        /// </summary>
        /// <param name="hookEvent">HookEvent</param>
        /// <returns>Data object</returns>
        private static object CreateIntervenorData(HookEvent hookEvent)
        {
            // The payload carries the matter id and the added, updated and removed actor id lists
            // as given in the parameters.
            var intervenorHookParams = hookEvent.EventParams as IntervenorHookEventParams;
            return new IntervenorWebHookData
            {
                MatterId = intervenorHookParams.MatterId,
                AddedIntervenorActorIds = intervenorHookParams.AddedIntervenorActorIds,
                UpdatedIntervenorActorIds = intervenorHookParams.UpdatedIntervenorActorIds,
                RemovedIntervenorActorIds = intervenorHookParams.RemovedIntervenorActorIds
            };
        }

        /// <summary>
        /// Create activity data
        /// </summary>
        /// <param name="hookEvent">HookEvent</param>
        /// <returns>Data object</returns>
        private static object CreateActivityData(HookEvent hookEvent)
        {
            var hookEventParams = hookEvent.EventParams as ActivityHookEventParams;
            return new ActivityWebHookData
            {
                MatterId = hookEventParams.MatterId,
                ActivityId = hookEventParams.ActivityId,
                ChangeStatus = hookEventParams.ChangeStatus,
            };
        }

        /// <summary>
        /// Get fake event parameters for a specific event name
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <returns>HookEvent params</returns>
        public static HookEventParams GetFakeParameters(string eventName)
        {
            HookEventParams eventParams = null;
            // Event names are matched exactly and case-sensitively. Any other name, including
            // null, falls to default and gets base parameters with MatterId 1.
            switch(eventName)
            {
                case "MatterIntervenantChanged":
                    // Sample ids: actors 1 and 4 added, 2 updated and 3 removed, so every list in
                    // the intervenor payload is non-empty.
                    eventParams = new IntervenorHookEventParams
                    {
                        MatterId = 1,
                        AddedIntervenorActorIds = new int[] { 1, 4 },
                        UpdatedIntervenorActorIds = new int[] { 2 },
                        RemovedIntervenorActorIds = new int[] { 3 }
                    };
                    break;
                case "ActivityChanges":
                    // Sample activity change, with every id and ChangeStatus set to 1.
                    eventParams = new ActivityHookEventParams
                    {
                        MatterId = 1,
                        ActivityId = 1,
                        ChangeStatus = 1
                    };
                    break;
                default:
                    eventParams = new HookEventParams
                    {
                        MatterId = 1
                    };
                    break;
            }

            return eventParams;
        }
    }
}
