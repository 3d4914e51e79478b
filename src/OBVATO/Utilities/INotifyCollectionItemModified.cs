namespace OBVATO.Utilities
{
    /// <summary>
    /// A collection that tells when a property of one of its items changes.
    /// </summary>
    public interface INotifyCollectionItemModified
    {
        event CollectionItemModifiedEventHandler CollectionItemModified;
    }
}
