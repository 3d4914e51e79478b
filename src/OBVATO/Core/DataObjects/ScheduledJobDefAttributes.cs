using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the fields of a scheduled job definition, from schedule and next run time to its end
	/// and priority.
	/// </summary>
	public enum ScheduledJobDefAttributes
	{
		EntityKey,
		Type,
		JobParameters,
		Schedule,
		NextRunTime,
		AppEnvKey,
		EndsOn,
		Priority,

		// The name BTEntity gives the entity key.
		Key = EntityKey,
	}
}
