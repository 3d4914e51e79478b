namespace OBVATO.Utilities
{
    /// <summary>
    /// Handles the change of a property of an item held by a collection.
    /// </summary>
    public delegate void CollectionItemModifiedEventHandler(object sender, CollectionItemModifiedEventArgs e);
}
