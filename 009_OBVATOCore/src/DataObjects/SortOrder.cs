namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the two sort directions.
	/// </summary>
	public enum SortOrder
	{
		Ascending,
		Descending
	}
}
