/*
 * Names the link between a statutory holidays set and one holiday.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum StatutoryHolidaysItemAttributes
	{
		StatutoryHolidaysId,
		HolidayId,
	}
}
