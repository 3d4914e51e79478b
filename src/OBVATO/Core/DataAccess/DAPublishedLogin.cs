using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a login of the publishing site: one row of its table per object.
    /// </summary>
    internal class DAPublishedLogin : DataAccessBase
    {
        public DAPublishedLogin(DbStorage storage)
            : base(PublishingEntity.PublishedLogin, storage)
        {
        }
    }
}
