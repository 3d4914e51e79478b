/*
 * Declares a versioned, named timetable template with an active flag and an agreement flag. It
 * gives defaults for statutory holidays, date calculation and delay unit, and holds its event
 * templates in Items.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects.Event
{
	interface TimetableTemplate_1_0
	{
		System.Version Version { get; set; }

		/// columns
		LocalizableString Name { get; set; }

		int SystemId { get; set; }

		bool IsActive { get; set; }

		//// FK StatutoryHolidays
		StatutoryHolidays DefaultStatutoryHolidays { get; set; }
		DateCalculationMethods DefaultDateCalculation { get; set; }

		OBVATO.Utilities.Extensions.TimeUnits DefaultDelayUnit { get; set; }

		bool NeedsAgreement { get; set; }

		//// liste d'EventTemplate app
		EventTemplateCollection Items { get;  }
	}
}
