/*
 * Maps six event entities onto tables in the event database schema and supplies the script that
 * creates them: timetable and event templates, assignees, holidays, and statutory holiday sets
 * with their items. The constructor registers each entity with its table and a mapping callback.
 * Every callback maps the identifier, then the shared tracking columns, then the entity's own
 * columns. All callbacks are virtual, so a later version can override one, call it first and add
 * columns. The creation script appends the data resource after the table resource in a single
 * builder.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Event;

namespace OBVATO.Core.DataAccess
{
  public class DAEventSchema_1_0 : DASchema
  {
    private Logger m_logger;
    /// <summary>
    /// Internal and static, so it is shared by every instance. It is passed to the base class as
    /// the schema name.
    /// </summary>
    internal static string c_name = @"event";

    public DAEventSchema_1_0(DbStorage storage)
      : this(new Version(1, 0), storage)
    {
    }

    /// <summary>
    /// This constructor takes the version first, like the business schema classes. The one-argument
    /// form fixes the version at 1.0.
    /// </summary>
    public DAEventSchema_1_0(Version version, DbStorage storage)
      : base(typeof(EventEntity), DAEventSchema_1_0.c_name, version, storage)
    {
      // Each call pairs an EventEntity member with a schema-qualified table name and the method
      // that maps its columns.
      RegisterTable(EventEntity.TimetableTemplate, @"event.timetable_template", BuildTimetableTemplateMapping);
      RegisterTable(EventEntity.EventTemplate,     @"event.event_template",     BuildEventTemplateMapping);
      RegisterTable(EventEntity.EventTAssignee,    @"event.event_t_assignee",   BuildEventTAssigneeMapping);
      RegisterTable(EventEntity.Holiday, @"event.holiday",                      BuildEventHolidayMapping);
      RegisterTable(EventEntity.StatutoryHolidays, @"event.statutory_holidays", BuildStatutoryHolidaysMapping);
      RegisterTable(EventEntity.StatutoryHolidaysItem, @"event.statutory_holidays_item",       BuildStatutoryHolidaysItemMapping);
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      return Storage.CreateQueryBuilder() + EventSchemaRes_1_0.tables + EventSchemaRes_1_0.data;
    }

    /// <summary>
    /// Timetable templates hold defaults for delay unit, date calculation and statutory holiday
    /// set. The event template mapping below maps these same kinds of fields again for each event.
    /// </summary>
    protected virtual void BuildTimetableTemplateMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id,                  @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(TimetableTemplateAttributes.Language,              @"language");
      mapper.AddMapping(TimetableTemplateAttributes.Name,                  @"name");
      mapper.AddMapping(TimetableTemplateAttributes.SystemId,              @"system_id");
      mapper.AddMapping(TimetableTemplateAttributes.Version,               @"version");
      mapper.AddMapping(TimetableTemplateAttributes.IsActive,              @"is_active");
      mapper.AddMapping(TimetableTemplateAttributes.DefaultDelayUnit,      @"default_delay_unit");
      mapper.AddMapping(TimetableTemplateAttributes.DefaultDateCalculation,@"default_date_calculation");
      // The attribute name ends in Id, but the column is default_statutory_holidays, without that
      // suffix.
      mapper.AddMapping(TimetableTemplateAttributes.DefaultStatutoryHolidaysId, @"default_statutory_holidays");
      mapper.AddMapping(TimetableTemplateAttributes.NeedsAgreement,        @"needs_agreement");
    }

    protected virtual void BuildEventTemplateMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id,                      @"id");

      AddTrackingMappings(mapper);

      // Rank comes from the shared RankAttributes, which the list schema's item links also use.
      // The attribute TimetableeId maps to the column timetable_id.
      mapper.AddMapping(RankAttributes.Rank,                      @"rank");
      mapper.AddMapping(EventTemplateAttributes.TimetableeId,   @"timetable_id");
      mapper.AddMapping(EventTemplateAttributes.Description,    @"description");
      mapper.AddMapping(EventTemplateAttributes.Delay,          @"delay");
      mapper.AddMapping(EventTemplateAttributes.Type,           @"type");
      mapper.AddMapping(EventTemplateAttributes.DelayUnit,      @"delay_unit");
      mapper.AddMapping(EventTemplateAttributes.DateCalculation,@"date_calculation");
      mapper.AddMapping(EventTemplateAttributes.Length,         @"length");
      mapper.AddMapping(EventTemplateAttributes.LengthUnit,     @"length_unit");
      mapper.AddMapping(EventTemplateAttributes.AllDay,         @"all_day");
      mapper.AddMapping(EventTemplateAttributes.StatutoryHolidaysId,@"statutory_holidays");
    }

    /// <summary>
    /// Links an event template to an assignee through event_template_id, with a type column beside
    /// the assignee id.
    /// </summary>
    protected virtual void BuildEventTAssigneeMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id,                          @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(EventTAssigneeAttributes.EventTemplateId,       @"event_template_id");
      mapper.AddMapping(EventTAssigneeAttributes.Type,                  @"type");
      mapper.AddMapping(EventTAssigneeAttributes.AssigneeId,            @"assignee_id");
    }

    /// <summary>
    /// Maps both the fixed-date columns and the relative columns of a holiday. The attribute
    /// RelativekDay maps to relative_day.
    /// </summary>
    protected virtual void BuildEventHolidayMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id,           @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(HolidayAttributes.Name,          @"name");
      mapper.AddMapping(HolidayAttributes.SystemId,      @"system_id");
      mapper.AddMapping(HolidayAttributes.Type,          @"type");
      mapper.AddMapping(HolidayAttributes.FixedDate,     @"fixed_date");
      mapper.AddMapping(HolidayAttributes.AlternativeFixedDate,   @"alt_fixed_date");
      mapper.AddMapping(HolidayAttributes.RelativeMonth, @"relative_month");
      mapper.AddMapping(HolidayAttributes.RelativekDay,  @"relative_day");
      mapper.AddMapping(HolidayAttributes.RelativeDate,  @"relative_date");
      mapper.AddMapping(HolidayAttributes.RelativeCount, @"relative_count");
    }

    /// <summary>
    /// A named, versioned set of holidays. Its members are rows of the item table mapped next.
    /// </summary>
    protected virtual void BuildStatutoryHolidaysMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id,           @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(StatutoryHolidaysAttributes.Name,       @"name");
      mapper.AddMapping(StatutoryHolidaysAttributes.SystemId,   @"system_id");
      mapper.AddMapping(StatutoryHolidaysAttributes.Version, @"version");
    }

    /// <summary>
    /// Each item row pairs a statutory holiday set id with a holiday id.
    /// </summary>
    protected virtual void BuildStatutoryHolidaysItemMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(StatutoryHolidaysItemAttributes.StatutoryHolidaysId, @"statutory_holidays_id");
      mapper.AddMapping(StatutoryHolidaysItemAttributes.HolidayId, @"holiday_id");
    }

    /// <summary>
    /// Created on first read and kept in m_logger for later reads.
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DAEventSchema_1_0");
        }

        return m_logger;
      }
    }
  }
}
