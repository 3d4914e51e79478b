using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictRelation.Type</c> enumeration
	/// </summary>
	public enum ConflictRelationAttributes
	{
		/// <summary>
		/// External ID
		/// </summary>
		ExternalId = 0,

		/// <summary>
		/// Entity ID
		/// </summary>
		EntityId = 1,

		/// <summary>
		/// System key for matching special roles/relation ids
		/// </summary>
		SystemId = 2,

		/// <summary>
		/// type of matching 
		/// </summary>
		Type = 3,

		/// <summary>
		/// Description
		/// </summary>
		Description = 4,
	}
}
