namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Links an employee to a colleague with a role.
	/// </summary>
	public enum ColleagueAttributes
	{
		EmployeeId,
		ColleagueOfId,
		RoleId,
		// Another name callers give the same value: the employee the colleague is related to.
		RelatedEmployeId = ColleagueOfId,
		// Left out of the copy when colleagues are imported; no column stores them.
		Inactive = 3,
		InverseRelationshipId = 4,
		IsPrimaryContact = 5,
	}
}
