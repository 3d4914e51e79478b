using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a share certificate: one row of its table per object.
    /// </summary>
    internal class DAShareCertificate : DataAccessBase
    {
        public DAShareCertificate(DbStorage storage)
            : base(CorporateEntities.ShareCertificate, storage)
        {
        }
    }
}
