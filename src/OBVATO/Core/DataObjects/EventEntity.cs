namespace OBVATO.Core.DataObjects;

/// <summary>
/// Values are positional, so new members belong at the end.
/// </summary>
public enum EventEntity
{
    TimetableTemplate,
    EventTemplate,
    EventTAssignee,
    Holiday,
    StatutoryHolidays,
    StatutoryHolidaysItem,
    ActivityDefinition,
    Activity,
    ActivityAssignee,
    Planning,
    Periodicity,
    ActivityTime,
    ActivityCodeMapping,
    ActivityCodeMappingItem,
    ActivityCode,
    ActivityChrono,
    ToDoTask,
    ExternalOutlay,
    // Another name callers give the same value: the time entries of the invoiced activity report.
    INVOICEDACTIVITY = ActivityTime,
}
