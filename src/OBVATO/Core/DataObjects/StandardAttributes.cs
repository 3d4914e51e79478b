using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Id is the common key field.
	/// </summary>
	public enum StandardAttributes
	{
		Id,

		// The other names that callers give the id.
		ID = Id, InternalId = Id, ObjectID = Id, OID = Id, OccIdentifier = Id, IDAttribute = Id, StandardId = Id,
		Standard = Id, ObjectFromId = Id, ArrayId = Id, ConflictId = Id, Matter_ClientId = Id, Number = Id,
		Name = Id, None = Id, NONE = Id, All = Id, Default = Id,
	}
}
