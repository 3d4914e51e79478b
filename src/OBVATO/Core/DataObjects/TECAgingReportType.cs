namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the groupings an aging report can use.
	/// </summary>
	public enum TECAgingReportType
	{
		Matter,
		Client,
		ERC,
		ERD,
		Employee,
		EmployeeMatter,
		EmployeeCode,

		// Other names callers give the same groupings.
		ERS = ERC,
		MatterEmployee = EmployeeMatter,
	}
}
