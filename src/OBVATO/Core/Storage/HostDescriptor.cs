namespace OBVATO.Core.Storage
{
    /// <summary>
    /// Where a database server is reached; a connection descriptor holds one.
    /// </summary>
    public abstract class HostDescriptor
    {
    }
}
