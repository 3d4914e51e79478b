using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictMatterType.Type</c> enumeration
	/// </summary>
	public enum ConflictMatterTypeAttributes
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
		/// Value
		/// </summary>
		Value = 2,
	}
}
