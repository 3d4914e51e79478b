using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an operation on a share certificate: one row of its table per object.
    /// </summary>
    internal class DACertificateOperation : DataAccessBase
    {
        public DACertificateOperation(DbStorage storage)
            : base(CorporateEntities.CertificateOperation, storage)
        {
        }
    }
}
