/*
 * Copies timetable templates from a source context into a target context during migration,
 * together with each template's event templates and their assignees. Import saves the new
 * timetable first so that event templates can point to it. It then transfers each event template,
 * translating holiday, activity definition, actor and classification item ids through the
 * migration mappings. It records the source-to-target id pairs in those mappings. Standard
 * activity definitions are looked up by system id and cached in the shared JCCache.
 */
using System;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Source and target types are the same. Rows come from a TimetableTemplateCollection sorted by
    /// Id ascending, passed to the base under the "planification" key.
    /// </summary>
    class TimetableTemplateImporter : BaseImporter<TimetableTemplate, TimetableTemplate>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimetableTemplateImporter"/> class.
        /// </summary>
        /// <param name="context">The converter context.</param>
        public TimetableTemplateImporter(MigrationContext context)
            : base(context, "planification", (x) => { var bc = new TimetableTemplateCollection(x); bc.SortDescriptor.Add(EventEntity.TimetableTemplate, StandardAttributes.Id, SortOrder.Ascending); return bc; }, null, false) { }
        #endregion

        #region Overrides

        //-------------------------------------------------------------------------
        public override bool Validate()
        {
            // No check is made; the importer always reports itself valid.
            return true;
        }
        //-------------------------------------------------------------------------
        protected override Status Import(TimetableTemplate timetableFrom)
        {
            // The new object lives in the target context, and its name is rebuilt there as a
            // localizable string under the timetable_template_name key.
            var timetableTo = new TimetableTemplate(Context.ContextTo);
            timetableTo.CopyFrom(timetableFrom, false, TimetableTemplateAttributes.Name);
            timetableTo.Name = MigrationUtils.GetLocalizableString("timetable_template_name", timetableFrom.Name, Context);

            // Translate StatutoryHoliday id.
            if (timetableFrom.DefaultStatutoryHolidaysId != 0)
            {
                // A holiday id of 0 means none and is left alone; any other id is translated to
                // its target counterpart.
                timetableTo.DefaultStatutoryHolidaysId = Context.Mappings.HolidaysMapping.Get(timetableFrom.DefaultStatutoryHolidaysId);
            }

            // Saved before the event templates, so timetableTo has its target Id for them to
            // reference and for the mapping.
            Status status = timetableTo.Save();
            if (status != Status.NoError)
            {
                Log.Error("Unable to import timetable template {0} - {1}", timetableFrom.Id, status);
                return status;
            }

            // Transfert event template collection
            if (TransfertEventTemplate(timetableFrom, timetableTo) == false)
            {
                // Templates saved before the failure stay saved; the timetable gets Status.Error
                // and no TimeTableMapping entry.
                Log.Error("Unable to import timetable template {0}", timetableFrom.Id);
                return Status.Error;
            }

            // Recorded only after every event template was saved, so a timetable that failed part
            // way has no mapping.
            Context.Mappings.TimeTableMapping.Add(timetableFrom.Id, timetableTo.Id);

            return status;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Returns false at the first event template whose save fails, and later templates are not
        /// transferred; templates saved earlier keep their EventTemplateMapping entries.
        /// </summary>
        private bool TransfertEventTemplate(TimetableTemplate timetableFrom, TimetableTemplate timetableTo)
        {
            foreach (EventTemplate eventTemplateFrom in timetableFrom.Items)
            {
                var eventTemplateTo = new EventTemplate(Context.ContextTo);
                eventTemplateTo.CopyFrom(eventTemplateFrom, false, EventTemplateAttributes.ActivityDefinitionId, EventTemplateAttributes.Type, EventTemplateAttributes.Description);
                eventTemplateTo.Description = MigrationUtils.GetLocalizableString("event_template_description", eventTemplateFrom.Description, Context);
                eventTemplateTo.Timetable = timetableTo;
                eventTemplateTo.StatutoryHolidaysId = Context.Mappings.HolidaysMapping.Get(eventTemplateFrom.StatutoryHolidaysId);
                eventTemplateTo.ActivityDefinitionId = GetActivityDef(eventTemplateFrom);
                // Every transferred template starts with the New activity status item, looked up
                // by system id in the target context, whatever the source held.
                eventTemplateTo.DefaultActivityState = BTClassification.GetClassificationItemBySystemId(ActivityStatusIds.New, ClassificationSystemIds.ActivityStatus, Context.ContextTo);

                // Assignees are added to eventTemplateTo.Assignees before its Save call.
                TransfertAssignees(eventTemplateFrom, eventTemplateTo);

                if (eventTemplateTo.Save() != Status.NoError)
                {
                    return false;
                }

                // Maps source to target event template ids for later lookups.
                Context.Mappings.EventTemplateMapping.Add(eventTemplateFrom.Id, eventTemplateTo.Id);
            }

            return true;
        }
        //-------------------------------------------------------------------------

        private int GetActivityDef(EventTemplate eventTemplateFrom)
        {
            // Stays 0 when the source has no definition or the mapping yields 0, and that triggers
            // the fallback by type below.
            int activityDefId = 0;

            // If the event template from xml file is referencing an activity definition,
            // use it.
            if (eventTemplateFrom.ActivityDefinitionId > 0)
            {
                activityDefId = Context.Mappings.ActivityDefMapping.Get(eventTemplateFrom.ActivityDefinitionId);
            }

            // If the event template doesn't reference an activity definition, use the standard one
            // based on event template type.
            if (activityDefId == 0)
            {
                // PlannedStandard covers any event type not listed below. Example: a Meeting
                // template with ActivityDefinitionId 0 gets the definition with system id
                // ActivityDefinitionSystemIds.Meeting, and an Audit template whose definition is
                // unmapped gets PlannedAudit.
                int systemId = ActivityDefinitionSystemIds.PlannedStandard;

                switch (eventTemplateFrom.Type)
                {
                    case EventType.Audit:
                        systemId = ActivityDefinitionSystemIds.PlannedAudit;
                        break;

                    case EventType.Chore:
                        systemId = ActivityDefinitionSystemIds.PlannedChore;
                        break;

                    case EventType.Meeting:
                        systemId = ActivityDefinitionSystemIds.Meeting;
                        break;

                    case EventType.Message:
                        systemId = ActivityDefinitionSystemIds.Message;
                        break;

                    case EventType.Recurring:
                        systemId = ActivityDefinitionSystemIds.PlannedRecurring;
                        break;
                }

                var activityDefTo = LoadDefinition(systemId);
                activityDefId = activityDefTo.Id;
            }

            return activityDefId;
        }

        private ActivityDefinition LoadDefinition(int systemId)
        {
            // The key combines the type, the system id and the target context, so each system id
            // is loaded once per context and reused by every later template of the same type.
            string activityDefKey = Singleton<JCCache>.Instance.ComputeKey(typeof(ActivityDefinition), "SystemId" + systemId.ToString(), Context.ContextTo);

            // The factory runs only on a cache miss; it loads the definition by SystemId equality
            // and returns null when the load status is not NoError.
            ActivityDefinition activityDefTo = Singleton<JCCache>.Instance.AddOrGetExisting<ActivityDefinition>(activityDefKey, 2.0, () =>
            {
                var activityDef = new ActivityDefinition(Context.ContextTo);

                Criterion criterion = new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, systemId, Criterion.Operators.Equals);

                if (activityDef.Load(criterion) == Status.NoError)
                    return activityDef;
                return null;
            });
            return activityDefTo;
        }
        //-------------------------------------------------------------------------

        private void TransfertAssignees(EventTemplate eventTemplateFrom, EventTemplate eventTemplateTo)
        {
            foreach (EventTAssignee assigneeFrom in eventTemplateFrom.Assignees)
            {
                var assigneeTo = new EventTAssignee(Context.ContextTo);
                assigneeTo.CopyFrom(assigneeFrom, false, EventTAssigneeAttributes.Avancement, EventTAssigneeAttributes.Level, EventTAssigneeAttributes.Pct, EventTAssigneeAttributes.OriginalAssignee);
                assigneeTo.Event = eventTemplateTo;

                // Team and unit ids are kept unchanged, while user ids are translated through
                // ActorMapping; other types get no AssigneeId assignment here.
                switch (assigneeFrom.Type)
                {
                    case EventTAssigneeTypes.Team:
                    case EventTAssigneeTypes.Unit:
                        assigneeTo.AssigneeId = assigneeFrom.AssigneeId;
                        break;

                    case EventTAssigneeTypes.User:
                        assigneeTo.AssigneeId = Context.Mappings.ActorMapping.Get(assigneeFrom.AssigneeId);
                        break;
                }

                // This switch works on the assignment mode, apart from the assignee type above. A
                // specific actor's id goes through ActorMapping and an intervenor role through
                // ClassificationItemMapping; zero ids are not translated.
                switch (assigneeFrom.AssigneeType)
                {
                    case OBVATO.Core.AssigneeType.SpecificActor:
                        if (assigneeFrom.ActorId != 0)
                        {
                            assigneeTo.ActorId = Context.Mappings.ActorMapping.Get(assigneeFrom.ActorId);
                        }
                        break;

                    case OBVATO.Core.AssigneeType.Intervenor:
                        if (assigneeFrom.IntervenorRoleId != 0)
                        {
                            assigneeTo.IntervenorRoleId = Context.Mappings.ClassificationItemMapping.Get(assigneeFrom.IntervenorRoleId);
                        }
                        break;
                }

                eventTemplateTo.Assignees.Add(assigneeTo);
            }
        }
        #endregion
    }
}
