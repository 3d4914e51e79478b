namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// The trailing comments give the foreign key each grouping joins through.
	/// </summary>
	public enum TECReportType
	{
		Activity,
		Matter,       // FK to JCDbEngine.TECActivity.MatterId
		Client,       // FK to JCDbEngine.Actor.Id via JCDbEngine.Matter.ActorId
		ERC,          // FK to JCDbEngine.Actor.Id via JCDbEngine.Matter.ERCActorId
		ERD,          // FK to JCDbEngine.Actor.Id via JCDbEngine.Matter.ERDActorId
		Employee,     // FK to JCDbEngine.Actor.Id via JCDbEngine.TECActivity.AssigneeActorIds
		EmployeeMatter,
		EmployeeCode
	}
}
