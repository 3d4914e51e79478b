/*
 * Turns a timetable template into a planning for a matter and manages templates themselves: lookup
 * by system id or name, cascading delete, and default values for new templates. CreatePlanning
 * fixes the reference date, then CreateActivities builds one activity per event template through
 * CreateActivity, which recurses into child event templates. Activity dates come from
 * BTEventTemplate.Calculate, and each activity carries an ActivityDateCalculation whose
 * AdjustedDelay is then rewritten in fractional days relative to the planning or parent start. The
 * planning responsible and activity assignees are resolved from the matter's intervenors, fixed
 * actors or the current user.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Core.BusinessTools
{
    public static class BTTimetableTemplate
    {
        /// <summary>
        /// Get TimetableTemplate with its system id
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="context">context</param>
        /// <returns>found template, null otherwize</returns>
        public static TimetableTemplate GetBySystemId(int id, Context context)
        {
            Preconditions.Create()
              .Requires(context != null, "context is not defined")
              .Check();

            // Returns null unless the load succeeds and exactly one template matches, so both no
            // match and duplicate system ids give null.
            var list = new TimetableTemplateCollection(context);
            var status = list.Load(new Criterion(EventEntity.TimetableTemplate, TimetableTemplateAttributes.SystemId, id, Criterion.Operators.Equal));

            return status == Status.Success ? list.Count == 1 ? list[0] : null : null;
        }

        /// <summary>
        /// Get TimetableTemplate with its name
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="context">context</param>
        /// <returns>found template, null otherwize</returns>
        public static TimetableTemplate GetByName(string name, Context context)
        {
            Preconditions.Create()
              .Requires(context != null, "context is not defined")
              .Check();

            var list = new TimetableTemplateCollection(context);
            // Loads every template and filters in memory; names are compared ignoring case,
            // templates with a null name are skipped, and the first match wins.
            list.Load();
            return list.FirstOrDefault(
              x =>
                x.Name != null && x.Name.IsEqual(name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Delete TimetableTemplate, Items and Intervenors
        /// </summary>
        /// <param name="timetable">TimetableTemplate</param>
        /// <returns>If no error happened and was deleted, <see cref="Status.Success"/>. Otherwise, any status.</returns>
        public static Status DeleteCascade(TimetableTemplate timetable)
        {
            // A true result here is handled as a failed precondition and exits early with
            // InvalidArguments.
            if (Preconditions.Create().Requires(timetable != null, "timetable is not defined").CheckNoThrowException())
            {
                return Status.InvalidArguments;
            }

            Status result = Status.Success;

            if (timetable == null || timetable.Context == null)
            {
                return Status.InvalidObject;
            }

            // Every step below runs inside one transaction on a new storage reference, so a
            // failure leaves all the earlier clears and saves uncommitted.
            var storage = timetable.Context.Storage.NewReference();
            try
            {
                storage.Open(false);
                storage.BeginTransaction();

                // Assignees of each event template are cleared and saved first; the loop stops at
                // the first non-success status, and that status skips every later step.
                foreach (EventTemplate eventTemplate in timetable.Items)
                {
                    eventTemplate.Assignees.Clear();
                    result = eventTemplate.Assignees.Save();
                    if (result != Status.Success)
                    {
                        break;
                    }
                }

                if (result == Status.Success)
                {
                    // Items are cleared only after all their assignees were removed, and the
                    // timetable is deleted only after the items were saved.
                    timetable.Items.Clear();
                    result = timetable.Items.Save();
                }

                if (result == Status.Success)
                {
                    result = timetable.Delete();
                }

                // EndTransaction receives the final status, so one failed step decides how the
                // whole cascade ends.
                storage.EndTransaction(result);
                storage.Close();
            }
            catch (Exception ex)
            {
                // On an exception the status comes from closing the storage with that exception,
                // not from the last step that ran.
                result = storage.Close(ex);
            }

            return result;
        }

        /// <summary>
        /// Initializes activities with the specified timetable, matter and the reference date.
        /// </summary>
        /// <param name="from">The reference date.</param>
        /// <param name="planning">The planning.</param>
        /// <param name="matter">The matter.</param>
        /// <param name="timetable">The timetable.</param>
        /// <param name="assignTemplate">if set to <c>true</c> [assign template].</param>
        /// <returns>Collection of Activity created</returns>
        public static IList<Activity> CreateActivities(DateTime from, Planning planning, Matter matter, TimetableTemplate timetable, bool assignTemplate = true)
        {
            // With assignTemplate the planning itself is changed: template, name, responsible,
            // signature flag and reference date are copied from the timetable before activities
            // are built.
            if (assignTemplate == true)
            {
                planning.Template = timetable;
                planning.Name = timetable.Name.Value;
                SetPlanningResponsible(matter, timetable, planning);

                planning.Signed = timetable.NeedsAgreement;
                planning.ReferenceDate = from;

                // copy activities from planning
                foreach (EventTemplate eventTemplate in timetable.Items)
                {
                    planning.Activities.Add(CreateActivity(matter, from, eventTemplate, planning));
                }

                // Returns the planning's own Activities collection, which also holds any
                // activities it already contained.
                return planning.Activities;
            }
            else
            {
                // Here the planning fields are left alone and activities go into a separate list,
                // yet each activity still gets its Planning set to the given planning in
                // CreateActivity.
                List<Activity> activityList = new List<Activity>();
                foreach (EventTemplate eventTemplate in timetable.Items)
                {
                    activityList.Add(CreateActivity(matter, from, eventTemplate, planning));
                }

                return activityList;
            }
        }

        private static Activity CreateActivity(
            Matter matter, DateTime from, EventTemplate eventTemplate, Planning planning, Activity parentActivity = null)
        {
            var activity = new Activity(matter.Context) { Matter = matter };

            // setting properties
            activity.AllDay = eventTemplate.AllDay;
            activity.Description = eventTemplate.Description.Value;
            // For a child, from is the parent's start time. When AdjustedDelay is zero the last
            // argument is true, which is passed to the holiday check as its Saturday flag.
            activity.StartTime = BTEventTemplate.Calculate(from, eventTemplate.AdjustedDelay, eventTemplate.DelayUnit, eventTemplate.DateCalculation, eventTemplate.Timetable.DefaultStatutoryHolidays, eventTemplate.AdjustedDelay == decimal.Zero); //(eventTemplate.AdjustedDelay == decimal.Zero) means we have an anchor date

            // The end time is the start plus the template length in its own unit, for example 15
            // minutes.
            activity.EndTime = activity.StartTime.Add(eventTemplate.Length, eventTemplate.LengthUnit);
            activity.DefinitionId = eventTemplate.ActivityDefinitionId;
            // The date calculation metadata copies delay, unit, method, holiday file and the
            // forced business day flag from the event template.
            activity.MetaDataCollection.Add(new DataObjects.MetaData(matter.Context) { MetaDataObject = BTEventTemplate.CreateActivityDateCalculation(eventTemplate) });
            activity.Planning = planning;

            // For a child whose delay is not in days, AdjustedDelay is stored in days from the
            // parent start; e.g. 2 hours later gives 120 / 1440 = 0.0833.
            if (eventTemplate.DelayUnit != TimeUnits.Days && parentActivity != null)
            {
                var adc = activity.MetaDataCollection.GetData<ActivityDateCalculation>();
                if (adc != null)
                {
                    adc.AdjustedDelay = Convert.ToDecimal((activity.StartTime - parentActivity.StartTime).TotalMinutes / 1440);
                }
            }

            SetAssignees(matter, eventTemplate, activity);

            // set default state
            if (eventTemplate.DefaultActivityState != null)
            {
                activity.ActivityStateId = eventTemplate.DefaultActivityState.Id;
            }

            // if there are children, create them as well
            if (eventTemplate.Children.Any())
            {
                // Recursion goes through CreateActivityChildren, so children of children are built
                // as well, each relative to its own parent.
                CreateActivityChildren(matter, eventTemplate, activity);
            }

            return activity;
        }

        private static void CreateActivityChildren(Matter matter, EventTemplate eventTemplate, Activity activity)
        {
            foreach (var child in eventTemplate.Children)
            {
                var start = activity.StartTime;
                // Children get a null planning and only link to the parent activity; their start
                // time is calculated from the parent's start time.
                var childActivity = CreateActivity(matter, start, child, null, activity);
                childActivity.Parent = activity;
                activity.Children.Add(childActivity);
            }
        }

        /// <summary>
        /// Each assignee template may resolve to several actor ids; an actor is added once only and
        /// only when it can be created from its id.
        /// </summary>
        private static void SetAssignees(Matter matter, EventTemplate eventTemplate, Activity activity)
        {
            Context context = activity.Context;
            foreach (var assigneeTemplate in eventTemplate.Assignees)
            {
                int[] actors = BTActivity.GetAssigneeTypeActorIds(context, assigneeTemplate.AssigneeType, assigneeTemplate.IntervenorRoleId, assigneeTemplate.ActorId, matter);

                if (actors != null)
                {
                    foreach (var actorId in actors)
                    {
                        // if the activity doesn't already contain the assignee
                        if (!activity.Assignees.Any(x => x.ActorId == actorId))
                        {
                            // verify that the actor exists
                            Actor actor = Singleton<ActorCreator>.Instance.Create(actorId, context);
                            if (actor != null)
                            {
                                activity.Assignees.Add(new ActivityAssignee(context)
                                {
                                    Activity = activity,
                                    ActorId = actorId
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create a planning from a TimetableTemplate
        /// </summary>
        /// <param name="matter">Planning's matter</param>
        /// <param name="timetableTemplate">TimetableTemplate to build the planning</param>
        /// <param name="referenceDate">The planning reference date.</param>
        /// <returns>New Planning</returns>
        public static Planning CreatePlanning(Matter matter, TimetableTemplate timetableTemplate, DateTime referenceDate)
        {
            // A reference date at exactly midnight is moved to 08:00; a date with any time of day
            // is kept as is.
            referenceDate = ((referenceDate.TimeOfDay.Ticks == 0) ? referenceDate.AddHours(8) : referenceDate);
            Planning newPlanning = new Planning(timetableTemplate.Context)
            {
                Matter = matter,
                Template = timetableTemplate,
                ReferenceDate = BTEventTemplate.Calculate(referenceDate, 0, TimeUnits.Days, timetableTemplate.DefaultDateCalculation, timetableTemplate.DefaultStatutoryHolidays, true)
            };

            // assignTemplate defaults to true, so this also fills the new planning's template
            // fields and its Activities collection.
            var activities = CreateActivities(newPlanning.ReferenceDate, newPlanning, matter, timetableTemplate);

            foreach (var timetableActivity in activities)
            {
                var adc = timetableActivity.MetaDataCollection.GetData<ActivityDateCalculation>();
                if (adc != null)
                {
                    // Top-level AdjustedDelay is rewritten in fractional days from the planning
                    // reference date; e.g. 3 days and 6 hours later gives 4500 / 1440 = 3.125.
                    adc.AdjustedDelay = Convert.ToDecimal((timetableActivity.StartTime - newPlanning.ReferenceDate).TotalMinutes / 1440);
                }


                foreach (var timetableChildActivity in timetableActivity.Children)
                {
                    adc = timetableChildActivity.MetaDataCollection.GetData<ActivityDateCalculation>();
                    if (adc != null)
                    {
                        // First-level children are rewritten relative to their parent's start
                        // whatever their delay unit; deeper descendants keep the value set in
                        // CreateActivity.
                        adc.AdjustedDelay = Convert.ToDecimal((timetableChildActivity.StartTime - timetableActivity.StartTime).TotalMinutes / 1440);
                    }
                }
            }

            return newPlanning;
        }

        /// <summary>
        /// The planning responsible is only overwritten when an actor id above zero is found;
        /// otherwise its existing value stays.
        /// </summary>
        private static void SetPlanningResponsible(Matter matter, TimetableTemplate template, Planning planning)
        {
            Context context = matter.Context;
            int actorId = 0;
            switch (template.ResponsibleType)
            {
                case EventTAssigneeTypes.MatterRelated:
                    // ResponsibleId is cast to MatterRole, so for this type it holds a role value
                    // rather than an actor id.
                    actorId = GetMatterRelative(matter, (MatterRole)template.ResponsibleId, BTIntervenor.GetReferencePersons(matter));
                    break;
                case EventTAssigneeTypes.FixedEmployee:
                    actorId = template.ResponsibleId;
                    break;
                case EventTAssigneeTypes.CurrentEmployee:
                    // The current employee is the actor behind the context's current login; if
                    // that login cannot be created, no responsible is set.
                    UserLogin currentUser = Singleton<UserLoginCreator>.Instance.Create(context.CurrentLoginId, context);
                    if (currentUser != null)
                    {
                        actorId = currentUser.ActorId;
                    }

                    break;
            }

            if (actorId > 0)
            {
                planning.ResponsibleActorId = actorId;
            }
        }

        private static int GetMatterRelative(Matter matter, MatterRole role, IEnumerable<Intervenor> references)
        {
            // Both a responsible role and its assistant variant map to the same intervenor role
            // system id, used to find the reference intervenor.
            int matterRole = GetIntervenorRoleSystemId(role);
            int actorId = 0;

            switch (role)
            {
                case MatterRole.MatterResponsible:
                case MatterRole.ClientResponsible:
                    // The first reference intervenor classified with the role's system id is
                    // taken; other references with the same role are ignored.
                    Intervenor collegueReference = references.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == matterRole));
                    if (collegueReference != null)
                    {
                        actorId = collegueReference.ActorId;
                    }

                    break;
                case MatterRole.AssistantMatterResponsible:
                case MatterRole.AssistantClientResponsible:
                    // For assistant roles the responsible is found first, then loaded as an
                    // employee so its assistant can be read; any missing link leaves the result at
                    // 0.
                    Intervenor matterResponsibleReference = references.FirstOrDefault(x => x.Classifications.Any(y => y.ClassificationItem.SystemId == matterRole));
                    if (matterResponsibleReference == null)
                    {
                        break;
                    }

                    Employee matterResponsible = BTEmployee.GetEmployee(matterResponsibleReference.ActorId, matter.Context, true);
                    if (matterResponsible != null)
                    {
                        Colleague assistant = BTEmployee.GetAssistant(matterResponsible);
                        if (assistant?.EmployeeRef != null)
                        {
                            actorId = assistant.EmployeeRef.ActorId;
                        }
                    }

                    break;
            }

            // Zero means no actor was found, including for roles not handled by the switch.
            return actorId;
        }

        private static int GetIntervenorRoleSystemId(MatterRole role)
        {
            int matterRole = 0;
            // Roles outside the four responsible and assistant roles map to 0, which matches no
            // system id in GetMatterRelative.
            switch (role)
            {
                case MatterRole.MatterResponsible:
                case MatterRole.AssistantMatterResponsible:
                    matterRole = IntervenorRoleSystemIds.MatterResponsible;
                    break;
                case MatterRole.ClientResponsible:
                case MatterRole.AssistantClientResponsible:
                    matterRole = IntervenorRoleSystemIds.ClientResponsible;
                    break;
            }

            return matterRole;
        }

        /// <summary>
        /// Updates the responsible role for the timetable template.
        /// </summary>
        /// <param name="template">The TimetableTemplate.</param>
        /// <param name="role">The role keyword.</param>
        public static void UpdateResponsibleRole(TimetableTemplate template, AllMatterRole role)
        {
            if (role == AllMatterRole.CurrentEmployee)
            {
                template.ResponsibleType = EventTAssigneeTypes.CurrentEmployee;
            }
            else
            {
                template.ResponsibleType = EventTAssigneeTypes.MatterRelated;
                // Any value other than CurrentEmployee is cast to MatterRole by its underlying
                // value and stored as the matter related role.
                template.ResponsibleMatterRole = (MatterRole)role;
            }
        }

        /// <summary>
        /// Initializes a new timetable.
        /// </summary>
        /// <param name="template">The TimetableTemplate.</param>
        public static void InitializeNewTimetable(TimetableTemplate template)
        {
            // The defaults below are assigned while the template's tracker is stopped, and it is
            // started again afterwards.
            template.Tracker.Stop();
            template.DefaultStatutoryHolidays = GetDefaultStatutoryHolidays(template.Context);
            template.DefaultDelayUnit = GetDefaultDelayUnit();
            template.DefaultDateCalculation = GetDefaultDateCalculation();
            template.Tracker.Start();
        }

        /// <summary>
        /// Get default delay unit from product.
        /// </summary>
        /// <returns>delay unit</returns>
        public static TimeUnits GetDefaultDelayUnit()
        {
            // Days is returned for every product.
            TimeUnits delayUnit = TimeUnits.Days;
            return delayUnit;
        }

        /// <summary>
        /// Get default statutory holidays from product.
        /// </summary>
        /// <returns>statutory holidays</returns>
        public static StatutoryHolidays GetDefaultStatutoryHolidays(Context context)
        {
            var statHoliday = new StatutoryHolidays(context);
            int defaultStatutoryHolidayId = StatutoryHolidaysSystemId.QuebecNonJuridicalDays;
            // The JCBeta product uses the Quebec holiday file; every other product uses the Quebec
            // non-juridical days file.
            if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JCBeta)
            {
                defaultStatutoryHolidayId = StatutoryHolidaysSystemId.Quebec;
            }
            // The status of Load is not checked, so the instance is returned whether or not a
            // matching holiday file was loaded.
            statHoliday.Load(new Criterion(EventEntity.StatutoryHolidays, StatutoryHolidaysAttributes.SystemId, defaultStatutoryHolidayId, Criterion.Operators.Equal));

            return statHoliday;
        }

        /// <summary>
        /// Get default DateCalculationMethods from product.
        /// </summary>
        /// <returns>The default date calculation method.</returns>
        public static DateCalculationMethods GetDefaultDateCalculation()
        {
            DateCalculationMethods dateCalc = DateCalculationMethods.NextBusinessDay;
            // JCBeta moves dates landing on a holiday back to the previous business day; other
            // products move them forward.
            if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JCBeta)
            {
                dateCalc = DateCalculationMethods.PreviousBusinessDay;
            }
            return dateCalc;
        }
    }
}
