using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a published file: one row of its table per object.
    /// </summary>
    internal class DAPublishedFile : DataAccessBase
    {
        public DAPublishedFile(DbStorage storage)
            : base(PublishingEntity.PublishedFile, storage)
        {
        }
    }
}
