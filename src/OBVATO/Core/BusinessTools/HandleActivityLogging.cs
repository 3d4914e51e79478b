/*
 * Builds audit-log detail rows describing how an Activity changed, then writes them as one logged
 * action filed under the activity's Matter. StartAudit must run first: it stores the activity,
 * decides whether logging applies, and picks create, update or delete. For creates and updates it
 * also collects rows for changed base attributes, periodicity settings, time entries,
 * classifications, assignees, notes and linked children. The rows build up in the shared m_Details
 * list, which EndAudit passes to BTBusinessObjectLogging.LogAction. All state lives in instance
 * fields, so a second StartAudit before EndAudit replaces the first activity's data.
 */
using OBVATO.Classes;
using OBVATO.Core.Audit;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public class HandleActivityLogging
    {
       
        /// <summary>
        /// Activity under audit, set by StartAudit; EndAudit reads its context, MatterId and Matter
        /// number from here.
        /// </summary>
        Activity m_Activity;
        /// <summary>
        /// A null list means EndAudit logs nothing. An empty list still reaches LogAction, which is
        /// what happens for deletes, since DoAudit adds no rows for them.
        /// </summary>
        List<BOLoggingDetailData> m_Details;
        /// <summary>
        /// Top-level action for the whole entry. Single rows may carry their own action, such as
        /// delete rows for a removed periodicity or a removed child.
        /// </summary>
        LoggingActions m_Action;
        #region Public
        public void StartAudit(Activity activity)
        {
            m_Activity = activity;
            // When the activity is not handled, m_Details stays null, so EndAudit writes no entry.
            m_Details = null;
            if (CanHandle() == false)
            {
                return;
            }
            m_Details = new List<BOLoggingDetailData>();

            // Deletion is checked before IsNew, so an activity that is both new and deleted is
            // logged as a delete.
            if (m_Activity.IsDeleted)
            {
                m_Action = LoggingActions.GenericDelete;
            }
            else
            {
                m_Action = m_Activity.IsNew ? LoggingActions.GenericCreate : LoggingActions.GenericUpdate;
            }

            // Runs only after m_Details exists, because every Synchronize method appends to it
            // without checking for null.
            DoAudit();
        }
        /// <summary>
        /// Returns Success without logging when the last StartAudit was vetoed by CanHandle, or
        /// when StartAudit was never called.
        /// </summary>
        public Status EndAudit()
        {
            if (m_Details == null)
            {
                return Status.Success;
            }

            // The entry is filed under the Matter class, with the activity's MatterId as record id
            // and the Matter number as display reference. Each detail row still keeps its own
            // ObjectClassId.
            int? classId = ClassIds.Get(typeof(Matter));
            return BTBusinessObjectLogging.LogAction(m_Action, m_Activity, m_Details, classId, m_Activity.MatterId, BTBusinessObjectLogging.GetEntityName(m_Activity.Context, classId.Value), this.m_Activity.Matter.Number);
        }
        #endregion
        #region Internal
        #region Validations
        /// <summary>
        /// Any one of three checks vetoes logging: logging disabled for the context, an activity
        /// with no pending changes (IsDirty false), or a context running an import or migration.
        /// </summary>
        private bool CanHandle()
        {            
            if (BTBusinessObjectLogging.IsLoggingAllowed(m_Activity.Context) == false)
            {
                return false;
            }

            if (m_Activity.IsDirty == false)
            {
                return false;
            }
            if (m_Activity.Context.IsImportOrMigration())
            {
                return false;
            }
            return true;
        }
        #endregion
        #region Audit Logic
        /// <summary>
        /// For deletes no per-attribute rows are built, so only the top-level delete action is
        /// logged.
        /// </summary>
        private void DoAudit()
        {
            if (m_Action == LoggingActions.GenericDelete)
            {
                return;
            }

            // Starts from the context culture's two-letter code, e.g. "en" for en-GB. It is
            // replaced by the master info bureau actor's language code only when the bureau, its
            // actor and that actor's language are all present.
            string language = m_Activity.Context.Culture.TwoLetterISOLanguageName;

            InfoBureau infobureau = m_Activity.Context.GetMasterInfoBureau();
            if (infobureau != null && infobureau.ActorRef != null && infobureau.ActorRef.Language != null)
            {
                language = infobureau.ActorRef.Language.Code;
            }

            // The synchronizers run inside this block so that the text they build, such as enum
            // descriptions and display strings, is produced under the culture created from the
            // chosen language.
            using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(m_Activity.Context, language)))
            {
                // This call order is the order rows appear in m_Details: base attributes first,
                // linked children last.
                SynchronizeLoggingBase();
                SynchronizeLoggingTimeEntries();
                SynchronizeLoggingClassification();
                SynchronizeLoggingPeriodicity();
                SynchronizeLoggingAssignees();
                SynchronizeLoggingNote();
                SynchronizeLoggingChildren();
            }
        }
        /// <summary>
        /// Walks the activity's change tracker and adds one row per changed attribute that is not
        /// in AttributesNotToTrack. Foreign-key attributes are turned into readable values: the old
        /// object is loaded by its initial id and the new one is read from the navigation property.
        /// Other attributes log the raw ToString of the initial and new values.
        /// </summary>
        private void SynchronizeLoggingBase()
        {
            IReadOnlyDictionary<Enum, Change> changes = m_Activity.Tracker.CastTo<BOChangeTracker>().Changes;

            if (changes != null && changes.Count > 0)
            {
                foreach (KeyValuePair<Enum, Change> change in changes)
                {
                    if (!m_Activity.AttributesNotToTrack.Contains(change.Key))
                    {
                        BOLoggingDetailData details = new BOLoggingDetailData();

                        #region BoProperty
                        if ((ActivityAttributes)change.Key == ActivityAttributes.MatterId)
                        {
                            Matter initialMatter = null;
                            // An initial id of 0 counts as "no previous matter". OldValue then
                            // stays null and nothing is loaded. The other foreign-key branches
                            // below follow the same rule.
                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                initialMatter = (Matter)BTClassId.GetBusinessObject(ClassIds.Get(typeof(Matter)), change.Value.Initial.CastTo<int>(), m_Activity.Context);
                            }

                            details.OldValue = initialMatter?.Number?.ToString();
                            details.NewValue = m_Activity.Matter?.Number?.ToString();
                            details.PropertyId = (int)ActivityAttributes.MatterId;
                            details.PropertyName = $"Matter";
                        }
                        else if ((ActivityAttributes)change.Key == ActivityAttributes.ActivityStateId)
                        {
                            ClassificationItem initialState = null;

                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                initialState = (ClassificationItem)BTClassId.GetBusinessObject(ClassIds.Get(typeof(ClassificationItem)), change.Value.Initial.CastTo<int>(), m_Activity.Context);
                            }

                            details.OldValue = initialState != null ? initialState.StringValue?.ToString() : null;
                            details.NewValue = m_Activity.ActivityState?.StringValue?.ToString();
                            details.PropertyId = (int)ActivityAttributes.ActivityStateId;
                            details.PropertyName = $"ActivityState";
                        }
                        else if ((int)((ActivityAttributes)change.Key) == (int)ActivityAttributes.DefinitionId)
                        {
                            ActivityDefinition initialState = null;

                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                initialState = (ActivityDefinition)BTClassId.GetBusinessObject(ClassIds.Get(typeof(ActivityDefinition)), change.Value.Initial.CastTo<int>(), m_Activity.Context);
                            }

                            details.OldValue = initialState?.Code?.ToString();
                            details.NewValue = m_Activity.Definition?.Code?.ToString();
                            details.PropertyId = (int)ActivityAttributes.DefinitionId;
                            details.PropertyName = $"Definition";
                        }
                        else if ((ActivityAttributes)change.Key == ActivityAttributes.ParentId)
                        {
                            Activity initialParent = null;

                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                initialParent = (Activity)BTClassId.GetBusinessObject(ClassIds.Get(typeof(Activity)), change.Value.Initial.CastTo<int>(), m_Activity.Context);
                            }


                            // For a parent change the row points at the previous parent when there
                            // was one, or else at the new parent. Moving from parent 12 to parent
                            // 30 attaches activity 12; setting a first parent attaches the new
                            // one.
                            details.ObjectClassId = ClassIds.Get(typeof(Activity));
                            details.Object = initialParent != null ? initialParent : m_Activity.Parent;
                            details.OldValue = initialParent?.Description?.ToString();
                            details.NewValue = m_Activity.Parent?.Description?.ToString();
                            details.PropertyId = (int)ActivityAttributes.ParentId;
                            details.PropertyName = $"Parent";
                        }
                        else if ((ActivityAttributes)change.Key == ActivityAttributes.PlanningId)
                        {
                            Planning initialState = null;

                            if (change.Value.Initial.CastTo<int>() != 0)
                            {
                                initialState = (Planning)BTClassId.GetBusinessObject(ClassIds.Get(typeof(Planning)), change.Value.Initial.CastTo<int>(), m_Activity.Context);
                            }

                            details.OldValue = initialState?.Name?.ToString();
                            details.NewValue = m_Activity.Planning?.Name?.ToString();
                            details.PropertyId = (int)ActivityAttributes.DefinitionId;
                            details.PropertyName = $"Planning";
                        }
                        else
                        {
                            // PropertyId is the enum member's integer value and PropertyName its
                            // description text, so changing that description changes the name
                            // shown in the log.
                            details.OldValue = change.Value.Initial?.ToString();
                            details.NewValue = change.Value.New?.ToString();
                            details.PropertyId = change.Key.CastTo<int>();
                            details.PropertyName = change.Key.GetEnumDescription();
                        }
                        #endregion
                        details.ObjectClassId = ClassIds.Get(typeof(Activity));
                        details.Action = m_Action;
                        // Parent rows keep the parent object set above, and every other row points
                        // at the activity itself.
                        if ((ActivityAttributes)change.Key != ActivityAttributes.ParentId)
                        {
                            details.Object = m_Activity;
                        }
                        m_Details.Add(details);
                    }
                }
            }
        }
        /// <summary>
        /// The first case applies when the periodicity link changed and is now null, meaning the
        /// schedule was removed. Each attribute of the old periodicity is then logged as a delete
        /// row. Otherwise, if a periodicity is attached, whether newly linked or existing, its own
        /// tracker is walked and rows are logged as create or update. With no periodicity and no
        /// link change, nothing is added.
        /// </summary>
        private void SynchronizeLoggingPeriodicity()
        {
            if (m_Activity.HasAttributeChanged(ActivityAttributes.PeriodicityId) && m_Activity.Periodicity == null)
            {
                // The old id comes from the activity's original attribute value; 0 means there was
                // no earlier periodicity to load.
                int initialPeriodicityId = m_Activity.OriginalAttributeValue(ActivityAttributes.PeriodicityId).CastTo<int>();
                Periodicity initialPeriodicity = null;
                if (initialPeriodicityId != 0)
                {
                    initialPeriodicity = (Periodicity)BTClassId.GetBusinessObject(ClassIds.Get(typeof(Periodicity)), initialPeriodicityId, m_Activity.Context);
                }

                // Each PeriodicityAttributes value except Data becomes one delete row carrying the
                // old value. Data is expanded into its metadata fields instead.
                foreach (PeriodicityAttributes att in Enum.GetValues(typeof(PeriodicityAttributes)))
                {
                    if (att != PeriodicityAttributes.Data)
                    {
                        BOLoggingDetailData details = new BOLoggingDetailData();


                        details.ObjectClassId = ClassIds.Get(typeof(Periodicity));
                        details.Object = initialPeriodicity;

                        details.OldValue = initialPeriodicity.Attributes[att]?.ToString();
                        details.PropertyId = (int)att;
                        details.PropertyName = ((Enum)att).GetEnumDescription();
                        details.Action = LoggingActions.GenericDelete;
                        m_Details.Add(details);
                    }
                    else if (att == PeriodicityAttributes.Data)
                    {
                        PeriodicityDefinition PeriodicityDefinition = initialPeriodicity.Definition;
                        // The old definition is passed as the second argument with null as the
                        // first, and every key returned is logged as a delete row.
                        Dictionary<string, Change> changesDictionary = BTBusinessObjectLogging.GetMetaDataChanges(null, PeriodicityDefinition);

                        foreach (KeyValuePair<string, Change> change in changesDictionary)
                        {
                            // CalculationMethod is left out of the log in both branches, and
                            // StatutoryHolidaysId is shown under the name StatutoryHolidays.
                            if (change.Key != "CalculationMethod")
                            {
                                BOLoggingDetailData details = new BOLoggingDetailData();

                                details.ObjectClassId = ClassIds.Get(typeof(Periodicity));
                                details.Object = initialPeriodicity;

                                details.OldValue = BTBusinessObjectLogging.GetDisplayStringValue(m_Activity.Context, change.Key, change.Value.New?.ToString());
                                details.PropertyId = (int)ActivityAttributes.PeriodicityId;
                                details.PropertyName = change.Key == "StatutoryHolidaysId" ? "StatutoryHolidays" : change.Key;
                                details.Action = LoggingActions.GenericDelete;
                                m_Details.Add(details);
                            }
                        }

                    }
                }
            }
            else if (m_Activity.Periodicity != null)
            {
                IReadOnlyDictionary<Enum, Change> changes = m_Activity.Periodicity.Tracker.CastTo<BOChangeTracker>().Changes;

                foreach (KeyValuePair<Enum, Change> change in changes)
                {
                    // Non-Data changes are logged only when their string forms differ, so a
                    // tracked change from 5 to 5 produces no row.
                    if ((PeriodicityAttributes)change.Key != PeriodicityAttributes.Data && (change.Value.Initial?.ToString() != change.Value.New?.ToString()))
                    {
                        BOLoggingDetailData details = new BOLoggingDetailData();

                        details.ObjectClassId = ClassIds.Get(typeof(Periodicity));
                        details.Object = m_Activity.Periodicity;

                        details.OldValue = change.Value.Initial?.ToString();
                        details.NewValue = change.Value.New?.ToString();
                        details.PropertyId = change.Key.CastTo<int>();
                        details.PropertyName = change.Key.GetEnumDescription();
                        // The action follows the periodicity's own state, not m_Action. Attaching
                        // a brand-new periodicity to an existing activity gives create rows inside
                        // an update entry.
                        details.Action = m_Activity.Periodicity.IsNew ? LoggingActions.GenericCreate : LoggingActions.GenericUpdate;
                        m_Details.Add(details);
                    }
                    else if ((PeriodicityAttributes)change.Key == PeriodicityAttributes.Data)
                    {
                        // The initial and new Data values are compared field by field. Each field
                        // difference becomes its own row under the activity's PeriodicityId
                        // property, with both sides turned into display strings by field key.
                        Dictionary<string, Change> changesDictionary = BTBusinessObjectLogging.GetMetaDataChanges(changes[PeriodicityAttributes.Data].Initial, changes[PeriodicityAttributes.Data].New);

                        foreach (KeyValuePair<string, Change> metaChange in changesDictionary)
                        {
                            if (metaChange.Key != "CalculationMethod")
                            {
                                BOLoggingDetailData details = new BOLoggingDetailData();

                                details.ObjectClassId = ClassIds.Get(typeof(Periodicity));
                                details.Object = m_Activity.Periodicity;

                                details.OldValue = BTBusinessObjectLogging.GetDisplayStringValue(m_Activity.Context, metaChange.Key, metaChange.Value.Initial?.ToString());
                                details.NewValue = BTBusinessObjectLogging.GetDisplayStringValue(m_Activity.Context, metaChange.Key, metaChange.Value.New?.ToString());
                                details.PropertyId = (int)ActivityAttributes.PeriodicityId;
                                details.PropertyName = metaChange.Key == "StatutoryHolidaysId" ? "StatutoryHolidays" : metaChange.Key;
                                details.Action = m_Activity.Periodicity.IsNew ? LoggingActions.GenericCreate : LoggingActions.GenericUpdate;
                                m_Details.Add(details);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rows come from the Children collection tracker rather than from attribute changes. Each
        /// removed child gives a delete row with its display string as OldValue, and each added
        /// child gives a create row with it as NewValue. Both are recorded under ParentId with the
        /// label Linked Activity.
        /// </summary>
        private void SynchronizeLoggingChildren()
        {
            CollectionTracker tracker = m_Activity.Children.Tracker.GetCollectionTracker(m_Activity.Children);
            List<object> deletedItems = tracker.DeletedItems;
            if (deletedItems != null && deletedItems.Count > 0)
            {
                // The foreach casts each tracked object to Activity, so an item of another type
                // would raise InvalidCastException.
                foreach (Activity deletedItem in deletedItems)
                {
                    BOLoggingDetailData details = new BOLoggingDetailData();

                    details.ObjectClassId = ClassIds.Get(typeof(Activity));
                    details.Object = deletedItem;

                    details.OldValue = BTClassId.GetDisplayStringValue(deletedItem);
                    details.PropertyId = (int)ActivityAttributes.ParentId;
                    details.PropertyName = "Linked Activity";
                    details.Action = LoggingActions.GenericDelete;

                    m_Details.Add(details);
                }
            }

            List<object> addedItems = tracker.AddedItems;
            if (addedItems != null && addedItems.Count > 0)
            {
                foreach (Activity addedItem in addedItems)
                {
                    BOLoggingDetailData details = new BOLoggingDetailData();

                    details.ObjectClassId = ClassIds.Get(typeof(Activity));
                    details.Object = addedItem;

                    details.NewValue = BTClassId.GetDisplayStringValue(addedItem);
                    details.PropertyId = (int)ActivityAttributes.ParentId;
                    details.PropertyName = "Linked Activity";
                    details.Action = LoggingActions.GenericCreate;

                    m_Details.Add(details);
                }
            }
        }
        /// <summary>
        /// Notes build their own detail rows, which are appended as returned without any change to
        /// their action or object.
        /// </summary>
        private void SynchronizeLoggingNote()
        {
            m_Details.AddRange(m_Activity.Notes.BuildLoggingDetails());
        }
        /// <summary>
        /// Same pattern as the children: each removed or added assignee becomes a delete or create
        /// row under ActorId, labelled Actor, with the assignee's display string as its value.
        /// </summary>
        private void SynchronizeLoggingAssignees()
        {
            CollectionTracker tracker = m_Activity.Assignees.Tracker.GetCollectionTracker(m_Activity.Assignees);
            List<object> deletedItems = tracker.DeletedItems;
            if (deletedItems != null && deletedItems.Count > 0)
            {
                foreach (ActivityAssignee deletedItem in deletedItems)
                {
                    BOLoggingDetailData details = new BOLoggingDetailData();

                    details.ObjectClassId = ClassIds.Get(typeof(ActivityAssignee));
                    details.Object = deletedItem;

                    details.OldValue = BTClassId.GetDisplayStringValue(deletedItem);
                    details.PropertyId = (int)ActivityAssigneeAttributes.ActorId;
                    details.PropertyName = "Actor";
                    details.Action = LoggingActions.GenericDelete;

                    m_Details.Add(details);
                }
            }

            List<object> addedItems = tracker.AddedItems;
            if (addedItems != null && addedItems.Count > 0)
            {
                foreach (ActivityAssignee addedItem in addedItems)
                {
                    BOLoggingDetailData details = new BOLoggingDetailData();

                    details.ObjectClassId = ClassIds.Get(typeof(ActivityAssignee));
                    details.Object = addedItem;

                    details.NewValue = BTClassId.GetDisplayStringValue(addedItem);
                    details.PropertyId = (int)ActivityAssigneeAttributes.ActorId;
                    details.PropertyName = "Actor";
                    details.Action = LoggingActions.GenericCreate;

                    m_Details.Add(details);
                }
            }
        }
        /// <summary>
        /// Classification rows come ready-made from the collection and are appended unchanged.
        /// </summary>
        private void SynchronizeLoggingClassification()
        {
            m_Details.AddRange(m_Activity.Classifications.BuildLoggingDetails());
        }
        /// <summary>
        /// Time-entry rows come ready-made from the collection. They come right after the base
        /// attributes because of the call order in DoAudit.
        /// </summary>
        private void SynchronizeLoggingTimeEntries()
        {
            m_Details.AddRange(m_Activity.TimeEntries.BuildLoggingDetails());
        }
        #endregion
        #endregion
    }
}
