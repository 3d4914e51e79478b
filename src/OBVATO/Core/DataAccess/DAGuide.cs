using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a guide: one row of its table per object.
    /// </summary>
    internal class DAGuide : DataAccessBase
    {
        public DAGuide(DbStorage storage)
            : base(BusinessEntity.Guide, storage)
        {
        }
    }
}
