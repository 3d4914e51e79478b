using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A timetable template in an export package, version 2.0: its settings (date calculation,
    /// delay unit, statutory holidays by system id, responsible), its name, the license it is
    /// sold under and its events. TimetableTemplateConverter converts it from and to the
    /// template.
    /// </summary>
    public class TimetableTemplate_2_0 : SerializableObject
    {
        public string Version { get; set; }
        public string License { get; set; }
        public int SystemId { get; set; }
        public LocalizableString_2_0 Name { get; set; }
        public bool IsActive { get; set; }
        public bool NeedsAgreement { get; set; }
        public DateCalculationMethods DefaultDateCalculation { get; set; }
        public TimeUnits DefaultDelayUnit { get; set; }

        /// <summary>
        /// The system id of the statutory holidays of the template.
        /// </summary>
        public int DefaultStatutoryHolidaysId { get; set; }

        public EventTAssigneeTypes ResponsibleType { get; set; }

        /// <summary>
        /// The role in the matter of the responsible (none unless the responsible is a role).
        /// </summary>
        public MatterRole? ResponsibleMatterRole { get; set; }

        public List<EventTemplate_2_0> Items { get; set; }
    }

    /// <summary>
    /// An event of a timetable template in an export package, version 2.0: its kind of activity
    /// (by system id, else by code), its delay and length, its date calculation, its statutory
    /// holidays and default status (by system id) and its assignees that are not employees.
    /// </summary>
    public class EventTemplate_2_0 : SerializableObject
    {
        public string EventCode { get; set; }
        public LocalizableString_2_0 Description { get; set; }
        public int Rank { get; set; }
        public decimal Delay { get; set; }
        public decimal AdjustedDelay { get; set; }
        public TimeUnits DelayUnit { get; set; }
        public DateCalculationMethods DateCalculation { get; set; }
        public decimal Length { get; set; }
        public TimeUnits LengthUnit { get; set; }
        public bool AllDay { get; set; }
        public int StatutoryHolidaysId { get; set; }
        public int ActivityStatusSystemId { get; set; }
        public int? ActivityDefSystemId { get; set; }
        public string ActivityDefCode { get; set; }
        public List<EventTAssignee_2_0> Assignees { get; set; }
    }

    /// <summary>
    /// An assignee of an event in an export package, version 2.0: its kind, and its role in the
    /// matter for a role (employees are not exported).
    /// </summary>
    public class EventTAssignee_2_0 : SerializableObject
    {
        public EventTAssigneeTypes Type { get; set; }
        public MatterRole? MatterRole { get; set; }
    }

    public class TimetableTemplate_2_0Factory : SerializableObjectFactoryRegister<TimetableTemplate_2_0>
    {
        public TimetableTemplate_2_0Factory() : base(() => new TimetableTemplate_2_0())
        {
        }
    }

    public class EventTemplate_2_0Factory : SerializableObjectFactoryRegister<EventTemplate_2_0>
    {
        public EventTemplate_2_0Factory() : base(() => new EventTemplate_2_0())
        {
        }
    }

    public class EventTAssignee_2_0Factory : SerializableObjectFactoryRegister<EventTAssignee_2_0>
    {
        public EventTAssignee_2_0Factory() : base(() => new EventTAssignee_2_0())
        {
        }
    }
}
