/*
 * Declares event-schema version 1.3, which adds five event tables on top of version 1.2: activity
 * definitions, activities, activity assignees, plannings and periodicities. The constructor pairs
 * each entity with a table name and a mapping method. Each mapping method fills a
 * StorageAttributesMapper by pairing attribute keys with column names, starting with the id and
 * the tracking columns from AddTrackingMappings. BuildCreateQuery supplies this version's table
 * and data scripts. Later versions extend the mappings by overriding these methods and calling
 * base first.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_3 : DAEventSchema_1_2
    {
        #region Constructors
        /// <summary>
        /// Chains to the versioned constructor with 1.3. A subclass calls the two-argument form
        /// with its own number instead, so new DAEventSchema_1_8(storage) passes version 1.8 down
        /// through 1_7, 1_6, 1_5 and 1_4 to this constructor and on to the base.
        /// </summary>
        public DAEventSchema_1_3(DbStorage storage) : this(new Version(1, 3), storage) { }

        /// <summary>
        /// Registers the five tables added at this version. The mapping methods are passed as
        /// delegates on this instance. Because they are virtual, each delegate binds to the
        /// most-derived override, so columns added by a later version also apply to the tables
        /// registered here.
        /// </summary>
        public DAEventSchema_1_3(Version version, DbStorage storage) : base(version, storage)
        {
            RegisterTable(EventEntity.ActivityDefinition, "event.activity_definition", BuildActivityDefinitionMapping);
            RegisterTable(EventEntity.Activity, "event.activity", BuildActivityMapping);
            RegisterTable(EventEntity.ActivityAssignee, "event.activity_assignee", BuildActivityAssigneeMapping);
            RegisterTable(EventEntity.Planning, "event.planning", BuildPlanningMapping);
            RegisterTable(EventEntity.Periodicity, "event.periodicity", BuildPeriodicityMapping);
        }
        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// Does not call base. The result combines a fresh builder from the storage with this
        /// version's table script followed by its data script, in that order.
        /// </summary>
        protected override QueryBuilder BuildCreateQuery()
        {
            return Storage.CreateQueryBuilder() + EventSchemaRes_1_3.tables + EventSchemaRes_1_3.data;
        }
        protected virtual void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            // Adds the shared tracking columns right after the id. Every entity mapping in this
            // class does the same, so all five tables start with the same leading columns.
            AddTrackingMappings(mapper);
            mapper.AddMapping(ActivityDefinitionAttributes.Code, "code");
            mapper.AddMapping(ActivityDefinitionAttributes.Description, "description");
            mapper.AddMapping(ActivityDefinitionAttributes.SystemId, "system_id");
            mapper.AddMapping(ActivityDefinitionAttributes.IsFacturable, "is_facturable");
            mapper.AddMapping(ActivityDefinitionAttributes.CanBeSynchWithOutlook, "synch_with_outlook");
            mapper.AddMapping(ActivityDefinitionAttributes.CanHaveLocation, "has_location");
            mapper.AddMapping(ActivityDefinitionAttributes.IsActive, "is_active");
            mapper.AddMapping(ActivityDefinitionAttributes.IsTaxable, "is_taxable");
            mapper.AddMapping(ActivityDefinitionAttributes.IsOutlay, "is_outlay");
            mapper.AddMapping(ActivityDefinitionAttributes.IsLegalFees, "is_legal_fees");
            mapper.AddMapping(ActivityDefinitionAttributes.ParentId, "parent_id");
            mapper.AddMapping(ActivityDefinitionAttributes.Price, "price");
            mapper.AddMapping(ActivityDefinitionAttributes.FeeLevelId, "fee_level");
            mapper.AddMapping(ActivityDefinitionAttributes.IsFlateRate, "is_flate_rate");
            mapper.AddMapping(ActivityDefinitionAttributes.Aggregate, "aggregate");
        }
        protected virtual void BuildActivityMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(ActivityAttributes.Description, "description");
            mapper.AddMapping(ActivityAttributes.DefinitionId, "activity_def_id");
            mapper.AddMapping(ActivityAttributes.MatterId, "matter_id");
            mapper.AddMapping(ActivityAttributes.StartTime, "start_time");
            mapper.AddMapping(ActivityAttributes.EndTime, "end_time");
            mapper.AddMapping(ActivityAttributes.AllDay, "all_day");
            mapper.AddMapping(ActivityAttributes.Location, "location");
            mapper.AddMapping(ActivityAttributes.PlanningId, "planning_id");
            mapper.AddMapping(ActivityAttributes.EventTemplateId, "event_template_id");
            mapper.AddMapping(ActivityAttributes.PeriodicityId, "periodicity_id");
            mapper.AddMapping(ActivityAttributes.Amount, "amount");
            mapper.AddMapping(ActivityAttributes.Quantity, "quantity");
            mapper.AddMapping(ActivityAttributes.UnitPrice, "unit_price");
            mapper.AddMapping(ActivityAttributes.CompletionStateId, "completion_state_id");
            mapper.AddMapping(ActivityAttributes.IsCompleted, "completed");
            mapper.AddMapping(ActivityAttributes.CompletedOn, "completed_on");
            mapper.AddMapping(ActivityAttributes.CompletedBy, "completed_by");
            mapper.AddMapping(ActivityAttributes.IsImmutable, "immutable");
        }
        protected virtual void BuildActivityAssigneeMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(ActivityAssigneeAttributes.ActivityId, "activity_id");
            mapper.AddMapping(ActivityAssigneeAttributes.ActorId, "actor_id");
        }
        /// <summary>
        /// Extends the inherited event template mapping. Base runs first so the template keeps
        /// every column it had at 1.2. The two new columns link the template to an activity
        /// definition and to a default activity state.
        /// </summary>
        protected override void BuildEventTemplateMapping(StorageAttributesMapper mapper)
        {
            base.BuildEventTemplateMapping(mapper);
            mapper.AddMapping(EventTemplateAttributes.ActivityDefinitionId, "activity_def_id");
            mapper.AddMapping(EventTemplateAttributes.DefaultActivityStateId, "default_activity_state_id");
        }
        /// <summary>
        /// Versions 1.6 and 1.8 override this to add responsible_id and matter_id. Both overrides
        /// call back into this method first, so these four columns always come before theirs.
        /// </summary>
        protected virtual void BuildPlanningMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(PlanningAttributes.TimetableTemplateId, "timetable_id");
            mapper.AddMapping(PlanningAttributes.ReferenceDate, "reference_date");
            mapper.AddMapping(PlanningAttributes.Signed, "signed");
            mapper.AddMapping(PlanningAttributes.Name, "name");
        }
        /// <summary>
        /// The periodicity row stores only its starting and ending dates, an occurrence count and a
        /// data column. No recurrence logic runs here; the method only pairs attributes with
        /// columns.
        /// </summary>
        protected virtual void BuildPeriodicityMapping(StorageAttributesMapper mapper)
        {
            mapper.AddMapping(StandardAttributes.Id, "id");
            AddTrackingMappings(mapper);
            mapper.AddMapping(PeriodicityAttributes.StartingDate, "starting_date");
            mapper.AddMapping(PeriodicityAttributes.EndingDate, "ending_date");
            mapper.AddMapping(PeriodicityAttributes.NumOccurrence, "num_occurrence");
            mapper.AddMapping(PeriodicityAttributes.Data, "data");
        }
        #endregion Protected methods

        #region Private fields and properties
        /// <summary>
        /// Creates the logger on first access and keeps it in m_logger for later calls.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_3");
                }
                return m_logger;
            }
        }
        #endregion Private fields and properties

        /// <summary>
        /// Backing field for Log; it stays null until Log is first read.
        /// </summary>
        private Logger m_logger;
    }
}
