/*
 * Names the TEC ventilation report columns: the employee, the time, and the fee id, code and rate.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TECVentilationReportAttributes
	{
		EmployeeId,
		EmployeeName,
		Time,
		FeeId,
		FeeCode,
		FeeRate
	}
}
