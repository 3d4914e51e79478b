namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Undefined is last, at 5, and not 0, so the default value of this enum is NextBusinessDay.
	/// </summary>
	public enum DateCalculationMethods
	{
		NextBusinessDay,
		PreviousBusinessDay,
		Absolute,
		FirstDayOfTheMonth,
		LastDayOfTheMonth,
		Undefined,
		// Another name callers give the same value: the calendar date, not moved to a business day.
		NextCalendarDay = Absolute,
	}
}
