/*
 * Names timetable template attributes: identity, version and active flag, the event defaults, the
 * agreement flag, the license, and the responsible type and id.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum TimetableTemplateAttributes
	{
		Language,
		Name,
		SystemId,
		Version,
		IsActive,

		DefaultDelayUnit,
		DefaultDateCalculation,
		DefaultStatutoryHolidaysId,
		NeedsAgreement,

		License,

		// version 5.0
		ResponsibleType,
		ResponsibleId,
	}
}
