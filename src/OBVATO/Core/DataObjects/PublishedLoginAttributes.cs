using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the fields of a published login, which is tied to one object through its class id and
	/// object id.
	/// </summary>
	public enum PublishedLoginAttributes
	{
		ObjectClassId,     
		ObjectId,
		LoginKey,
		LoginName,

		// Other names callers give the same values.
		ClassId = ObjectClassId,
	}
}
