/*
 * Attribute keys of an event template, covering delay, length, date calculation and defaults,
 * valued 0 to 13.
 */
namespace OBVATO.Core.DataObjects;

public enum EventTemplateAttributes
{
    TimetableeId,
    Description,
    Delay,
    Type,
    DelayUnit,
    DateCalculation,
    Length,
    LengthUnit,
    AllDay,
    StatutoryHolidaysId,
    EventCode,
    ActivityDefinitionId,
    DefaultActivityStateId,
    ParentId
}
