namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Default leaves null placement to the data source.
	/// </summary>
	public enum SortNullOptions
	{
		Default,
		NullsFirst,
		NullsLast,

		// Other name callers give the default placement.
		Unknown = Default,
	}
}
