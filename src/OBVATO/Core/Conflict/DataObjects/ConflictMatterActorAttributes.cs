using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictMatterActor.Type</c> enumeration
	/// </summary>
	public enum ConflictMatterActorAttributes
	{
		/// <summary>
		/// Matter ID
		/// </summary>
		MatterId = 0,

		/// <summary>
		/// Actor ID
		/// </summary>
		ActorId = 1,

		/// <summary>
		/// Relation ID
		/// </summary>
		RelationId = 2,

		/// <summary>
		/// Opposite Party
		/// </summary>
		OppositeParty = 3,

		/// <summary>
		/// From Actor ID
		/// </summary>
		FromActorId = 4,

		/// <summary>
		/// Position ID
		/// </summary>
		PositionId = 5,

		/// <summary>
		/// Meta data
		/// </summary>
		MetaData = 6,
	}
}
