using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictMappedActor.Type</c> enumeration
	/// </summary>
	public enum ConflictMappedActorAttributes
	{
		/// <summary>
		/// Actor ID
		/// </summary>
		ActorId = 0,

		/// <summary>
		/// Other actor ID
		/// </summary>
		OtherActorId = 1,
	}
}
