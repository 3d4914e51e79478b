using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictMatter.Type</c> enumeration
	/// </summary>
	public enum ConflictMatterAttributes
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
		/// Matter number
		/// </summary>
		MatterNumber = 2,

		/// <summary>
		/// ERD ID
		/// </summary>
		ErdId = 3,

		/// <summary>
		/// Description
		/// </summary>
		Description = 4,

		/// <summary>
		/// Opened on
		/// </summary>
		OpenedOn = 5,

		/// <summary>
		/// Closed on
		/// </summary>
		ClosedOn = 6,

		/// <summary>
		/// Search string
		/// </summary>
		SearchString = 7,

		/// <summary>
		/// Client actor ID
		/// </summary>
		ClientActorId = 8,

		/// <summary>
		/// Meta data
		/// </summary>
		MetaData = 9,

		/// <summary>
		/// Is deleted ?
		/// </summary>
		Deleted = 10,

		/// <summary>
		/// Matter Type ID
		/// </summary>
		MatterTypeId = 11,
	}
}
