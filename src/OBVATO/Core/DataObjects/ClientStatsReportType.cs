/*
 * The report kinds of client statistics, valued from 0 for Detailed up to 3.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ClientStatsReportType
	{
		Detailed,
		Client,
		ERC,
		ERD,
	}
}
