namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the entity kinds handled by the services side, such as jobs, hosts, logs and alerts.
	/// </summary>
	public enum ServicesEntities
	{
		JobDef,
		ServiceInfo,
		ServiceHost,
		JobLog,
		ScheduledJobDef,
		Alert,

		// Other names callers give the same values.
		JOB_DEF = JobDef,
	}
}
