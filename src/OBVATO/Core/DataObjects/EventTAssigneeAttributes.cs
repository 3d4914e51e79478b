namespace OBVATO.Core.DataObjects;

public enum EventTAssigneeAttributes
{
	EventTemplateId,
	/// <summary>
	/// The obsolete members keep their slots, so AssigneeType and the members after it keep their
	/// values.
	/// </summary>
	[System.Obsolete]
	Type,
	[System.Obsolete]
	AssigneeId,
	AssigneeType,
	IntervenorRoleId,
    ActorId,
	// Left out of the copy when timetable templates are imported; no column stores them.
	Avancement,
	Level,
	Pct,
	OriginalAssignee,
}
