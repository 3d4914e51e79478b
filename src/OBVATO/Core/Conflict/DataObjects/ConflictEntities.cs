using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictEntity.Type</c> enumeration
	/// </summary>
	public enum ConflictEntities
	{
		/// <summary>
		/// Conflict Entity
		/// </summary>
		Entity = 0,

		/// <summary>
		/// Conflict Actor
		/// </summary>
		Actor = 1,

		/// <summary>
		/// Conflict Matter
		/// </summary>
		Matter = 2,

		/// <summary>
		/// Conflict Client
		/// </summary>
		Client = 3,

		/// <summary>
		/// Conflict MatterActor
		/// </summary>
		MatterActor = 4,

		/// <summary>
		/// Conflict Relation
		/// </summary>
		Relation = 5,

		/// <summary>
		/// Conflict Mapped Actor
		/// </summary>
		MappedActor = 6,

		/// <summary>
		/// Conflict Matter Type
		/// </summary>
		MatterType = 7,
	}
}
