namespace OBVATO.Utilities
{
    /// <summary>
    /// A row of a VirtualList, whatever its data type: the data may not be loaded yet.
    /// </summary>
    public interface IVirtualListItem
    {
        object Data { get; }

        bool IsLoaded { get; }

        bool IsSelected { get; set; }

        int Index { get; }

        /// <summary>
        /// Loads the page that holds this row, on the calling thread.
        /// </summary>
        void Load();

        /// <summary>
        /// Queues the load of the page that holds this row.
        /// </summary>
        void LoadAsync();
    }
}
