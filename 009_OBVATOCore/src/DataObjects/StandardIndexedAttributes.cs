namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the fields used for text search on indexed entities.
	/// </summary>
	public enum StandardIndexedAttributes
	{
		SearchParts,
		SearchString,
	}
}
