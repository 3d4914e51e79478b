namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the fields used for text search on indexed entities.
	/// </summary>
	public enum StandardIndexedAttributes
	{
		SearchParts,
		SearchString,

		// The other names that callers give the searched text.
		Title = SearchString, Name = SearchString, IndexedText = SearchString,
	}
}
