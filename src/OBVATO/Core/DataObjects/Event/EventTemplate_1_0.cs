/*
 * Declares the settable fields of one event template: a delay and a length, each with its own time
 * unit, and the date calculation method and statutory holidays to apply. It also holds an all-day
 * flag, rank, type and localizable description.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects.Event
{
	interface EventTemplate_1_0
	{
		// === events ===

		decimal Delay { get; set; }

		OBVATO.Utilities.Extensions.TimeUnits DelayUnit { get; set; }

		decimal Length { get; set; }

		OBVATO.Utilities.Extensions.TimeUnits LengthUnit { get; set; }

		/// date calculation
		DateCalculationMethods DateCalculation { get; set; }

		decimal AdjustedDelay { get; set; }

		/// statutory off
		StatutoryHolidays StatutoryHolidays { get; set; }

		/// tags
		EventTAssigneeCollection Assignees { get; }

		LocalizableString Description { get; set; }

		bool AllDay { get; set; }

		int Rank { get; set; }

		EventType Type { get; set; }
	}
}
