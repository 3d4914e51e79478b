namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Ids of the empty items of the filters (EmptyFilterItem): the item that selects the rows
    /// without a value, id -1 as everywhere else.
    /// </summary>
    public enum EmptyFilterType
    {
        AllExcludingUsersIds = -1,
    }
}
