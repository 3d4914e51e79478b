namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Links an employee to a colleague with a role.
	/// </summary>
	public enum ColleagueAttributes
	{
		EmployeeId,
		ColleagueOfId,
		RoleId
	}
}
