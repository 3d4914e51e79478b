using System;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictPersonReport.Type</c> enumeration
	/// </summary>
	public enum ConflictPersonReportAttributes
	{
		/// <summary>
		/// Type
		/// </summary>
		Type = 0,

		/// <summary>
		/// Result
		/// </summary>
		Result = 1,

		/// <summary>
		/// Source
		/// </summary>
		Source = 2,

		/// <summary>
		/// Matching Entity
		/// </summary>
		Entity = 3,

		/// <summary>
		/// Entity ID
		/// </summary>
		EntityId = 4,

		/// <summary>
		/// Other Names
		/// </summary>
		OtherNames = 5,

		/// <summary>
		/// Start date
		/// </summary>
		StartDate = 6,

		/// <summary>
		/// Modified on
		/// </summary>
		ModifiedOn = 7,

		/// <summary>
		/// Address
		/// </summary>
		Address = 8,

		/// <summary>
		/// External ID
		/// </summary>
		ExternalId = 9,

		/// <summary>
		/// Source ID
		/// </summary>
		SourceId = 10,
	}
}
