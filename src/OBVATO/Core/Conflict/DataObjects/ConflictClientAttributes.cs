using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictClient.Type</c> enumeration
	/// </summary>
	public enum ConflictClientAttributes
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
		/// Client number
		/// </summary>
		ClientNumber = 2,

		/// <summary>
		/// Actor ID
		/// </summary>
		ActorId = 3,

		/// <summary>
		/// ERC ID
		/// </summary>
		ErcId = 4,

		/// <summary>
		/// Respondant ID
		/// </summary>
		RespondantId = 5,

		/// <summary>
		/// Meta data
		/// </summary>
		MetaData = 6,
	}
}
