using System;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Contains enumeration members for <c>ConflictReport.Type</c> enumeration
	/// </summary>
	public enum ConflictReportAttributes
	{
		/// <summary>
		/// Result
		/// </summary>
		Result = 0,

		/// <summary>
		/// Source
		/// </summary>
		Source = 1,

		/// <summary>
		/// Associate
		/// </summary>
		Associate = 2,

		/// <summary>
		/// Description
		/// </summary>
		Description = 3,

		/// <summary>
		/// Relation
		/// </summary>
		Relation = 4,

		/// <summary>
		/// Opened on
		/// </summary>
		OpenedOn = 5,

		/// <summary>
		/// Closed on
		/// </summary>
		ClosedOn = 6,

		/// <summary>
		/// Matching Entity
		/// </summary>
		Entity = 7,

		/// <summary>
		/// Matching Entity number
		/// </summary>
		Number = 8,

		/// <summary>
		/// Entity ID
		/// </summary>
		EntityId = 9,

		/// <summary>
		/// Other Names
		/// </summary>
		OtherNames = 10,

		/// <summary>
		/// Client
		/// </summary>
		Client = 11,

		/// <summary>
		/// Relation id
		/// </summary>
		RelationId = 12,

		/// <summary>
		/// Associate id
		/// </summary>
		AssociateId = 13,

		/// <summary>
		/// Modified on
		/// </summary>
		ModifiedOn = 14,

		/// <summary>
		/// Address
		/// </summary>
		Address = 15,

		/// <summary>
		/// Is Deleted ?
		/// </summary>
		Deleted = 16,

		/// <summary>
		/// Role Id
		/// </summary>
		RoleId = 17,

		/// <summary>
		/// External ID
		/// </summary>
		ExternalId = 18,

		/// <summary>
		/// Source ID
		/// </summary>
		SourceId = 19,

		/// <summary>
		/// MatterType
		/// </summary>
		MatterType = 20,
	}
}
