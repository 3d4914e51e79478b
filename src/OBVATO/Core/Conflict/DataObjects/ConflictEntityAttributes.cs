using System;

namespace OBVATO.Core.Conflict.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictEntity.Type</c> enumeration
	/// </summary>
	public enum ConflictEntityAttributes
	{
		/// <summary>
		/// Entity Name
		/// </summary>
		Name = 0,

		/// <summary>
		/// Entity Registration Key
		/// </summary>
		RegistrationKey = 1,

		/// <summary>
		/// Is Entity Active
		/// </summary>
		IsActive = 2,

		/// <summary>
		/// Is External Source
		/// </summary>
		IsExternalSource = 3,
	}
}
