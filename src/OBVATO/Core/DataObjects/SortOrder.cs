namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the two sort directions.
	/// </summary>
	public enum SortOrder
	{
		Ascending,
		Descending,

		// The other names that callers give these orders (an unknown order sorts ascending).
		Asc = Ascending, ASC = Ascending, Ascendant = Ascending, Ascend = Ascending, ASCENDING = Ascending,
		Unknown = Ascending, None = Ascending,
		DESC = Descending,
	}
}
