/*
 * Attribute keys of an employee record, valued 0 to 7 in declaration order.
 */
namespace OBVATO.Core.DataObjects
{
	public enum EmployeeAttributes
	{
		ActorId,
		Position,
		InfoBureauId,
		OrderMemberNumber,
		InternalEmployeeNumber,
		HourlyRate,
		WeeklyTime,
		Color,
	}
}
