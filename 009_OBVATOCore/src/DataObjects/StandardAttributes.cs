using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Id is the common key field.
	/// </summary>
	public enum StandardAttributes
	{
		Id
	}
}
