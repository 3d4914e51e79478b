/*
 * Creates and saves one activity on a matter when a hook event fires, taking its settings from an
 * activity hook definition. Execute checks the definition and the event parameters, loads the
 * matter and the activity definition, and then fills in times, state, description, price,
 * assignees and optional time entries. The caller can veto the save through PreviewSaveActivity
 * and is told the save status through OnSaveActivity. Any missing or unloadable input ends the
 * call with Status.InvalidObject, and nothing is saved.
 */
using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core
{
    public class ActivityHook : BaseEventHook
    {
        Logger m_logger;
        public ActivityHook()
        {
        }

        /// <summary>
        /// Returns InvalidObject without saving when the cast definition is null, the parameters
        /// are null, MatterId is 0, or the matter or activity definition can't be loaded. Returns
        /// Success without saving when the preview callback cancels.
        /// </summary>
        public override Status Execute(HookDef hookDef, HookEvent hookEvent)
        {
            // A null result here is handled just below as a missing definition.
            var activityHookDef = hookDef.CastTo<ActivityHookDef>();
            var context = hookEvent.Context;
            var parameters = hookEvent.EventParams;

            if (activityHookDef == null)
            {
                Log.Error("The activity hok definition is not defined.");
                return Status.InvalidObject;
            }

            if (parameters == null || parameters.MatterId == 0)
            {
                Log.Error("Invalid event params. Must specify a matterId.");
                return Status.InvalidObject;
            }

            var matter = Singleton<UnrestrictedMatterCreator>.Instance.Create(parameters.MatterId, context);

            if (matter == null)
            {
                Log.Error("Invalid matterId.");
                return Status.InvalidObject;
            }


            var definition = Singleton<ActivityDefinitionCreator>.Instance.Create(activityHookDef.ActivityDefinitionId, context);

            if (definition == null)
            {
                Log.Error("Invalid activityDefinitionId.");
                return Status.InvalidObject;
            }

            var newActivity = new Activity(context);
            newActivity.Matter = matter;
            newActivity.StartTime = DateTime.Now;
            // The end is offset from the start by the configured length; for example, a start at
            // 10:00 with LengthInMinutes 30 gives an end at 10:30.
            newActivity.EndTime = newActivity.StartTime.AddMinutes(activityHookDef.LengthInMinutes);
            newActivity.ActivityStateId = activityHookDef.ActivityStateId;
            newActivity.Definition = definition;
            // Descriptions are keyed by language code, and "fr" is used when the matter has no
            // language. A lookup that yields null becomes an empty string two lines below.
            string currentLanguage = matter.Language != null ? matter.Language.Code : "fr";
            string description = string.Empty;
            if (definition != null && definition.Description != null)
            {
                description = definition.Description[currentLanguage];
            } 
            if (description == null) description = String.Empty;
            newActivity.Description = description;
            newActivity.UnitPrice = definition.Price;
            // For outlay definitions, the quantity starts at the definition's DefaultMinimumTime.
            if (definition.IsOutlay)
            {
                newActivity.Quantity = definition.DefaultMinimumTime;
            }

            // Actor ids are resolved from the hook's assignee type and id against the matter. A
            // null result leaves the activity with no assignees and no time entries.
            var actorIds = BTActivity.GetAssigneeTypeActorIds(context, activityHookDef.AssigneeType, activityHookDef.AssigneeId, activityHookDef.AssigneeId, matter);
            if (actorIds != null)
            {
                foreach (var actorId in actorIds)
                {
                    // This skips actor ids that are already assigned, so a duplicate id in the
                    // list produces neither a second assignee nor a second time entry.
                    if (!newActivity.Assignees.Any(x => x.ActorId == actorId))
                    {
                        var actor = Singleton<ActorCreator>.Instance.Create(actorId, context);
                        // The assignee is added only when the actor loads. The time entry below
                        // does not depend on this check.
                        if (actor != null)
                        {
                            newActivity.Assignees.Add(new ActivityAssignee(context) { Activity = newActivity, ActorId = actorId });
                        }

                        // A time entry is added only for billable definitions with a positive
                        // minimum time. It books DefaultMinimumTime for the actor, with the
                        // actor's default fee at the current time.
                        if (definition.IsFacturable && definition.DefaultMinimumTime > decimal.Zero)
                        {
                            newActivity.TimeEntries.Add(new ActivityTime(context) { Activity = newActivity, ActorId = actorId, ElapsedTime = definition.DefaultMinimumTime, OccurredOn = DateTime.Now, FeeId = BTActivity.GetActorDefaultFee(actorId, newActivity, DateTime.Now, context) });
                        }
                    }
                }
            }

            // If the callback sets Cancel, the activity is never persisted, yet the call still
            // reports Success.
            if (parameters.PreviewSaveActivity != null)
            {
                System.ComponentModel.CancelEventArgs ce = new System.ComponentModel.CancelEventArgs();
                parameters.PreviewSaveActivity(newActivity, ce);
                if (ce.Cancel)
                {
                    return Status.Success;
                }
            }

            // The save status is returned as is, and OnSaveActivity receives it whether or not the
            // save succeeded.
            var status = newActivity.Save();
            if (parameters.OnSaveActivity != null)
            {
                //Can't request cancel anymore since activity has been saved
                parameters.OnSaveActivity(newActivity, status);
            }

            return status;
        }
        /// <summary>
        /// Returns the actor id of the first intervenor on the matter with the given role, or null
        /// when no intervenor has that role.
        /// </summary>
        private int? FindByIntervenorRoleId(Matter matter, int intervenorRoleId)
        {
            var intervenor = matter.Intervenors.FirstOrDefault(x => x.RoleId == intervenorRoleId);
            if (intervenor == null)
            {
                return null;
            }

            return intervenor.ActorId;
        }

        /// <summary>
        /// The logger is created on first use and reused afterwards.
        /// </summary>
        Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("ActivityHook");

                return m_logger;
            }
        }
    }
}
