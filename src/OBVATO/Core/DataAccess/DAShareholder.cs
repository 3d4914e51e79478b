using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a shareholder: one row of its table per object.
    /// </summary>
    internal class DAShareholder : DataAccessBase
    {
        public DAShareholder(DbStorage storage)
            : base(CorporateEntities.ShareHolder, storage)
        {
        }
    }
}
