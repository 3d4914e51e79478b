using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictActor.Type</c> enumeration
	/// </summary>
	public enum ConflictActorAttributes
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
		/// Name
		/// </summary>
		Name = 2,

		/// <summary>
		/// Type
		/// </summary>
		Type = 3,

		/// <summary>
		/// Other Names
		/// </summary>
		OtherNames = 4,

		/// <summary>
		/// Search string
		/// </summary>
		SearchString = 5,

		/// <summary>
		/// Meta data
		/// </summary>
		MetaData = 6,

		/// <summary>
		/// Address
		/// </summary>
		Address = 7,

		/// <summary>
		/// Start date
		/// </summary>
		StartDate = 8,
	}
}
