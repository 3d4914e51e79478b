namespace OBVATO.Core.Filter
{
    /// <summary>
    /// The filter sets that a saved FilterParams belongs to (FilterParams.SystemId): the matter
    /// list's filters and the activity list's filters.
    /// </summary>
    public static class FilterSystemIds
    {
        public const int Matter = 1;
        public const int Activity = 2;
    }
}
