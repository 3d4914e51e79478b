/*
 * Names the shareholder report columns: identity, address, and start and end dates.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ShareholderReportAttributes
	{
		Name,
		OrderedName,
		ActorId,
		Address,
		StartDate,
		EndDate
	}
}
