using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a share category: one row of its table per object.
    /// </summary>
    internal class DAShareCategory : DataAccessBase
    {
        public DAShareCategory(DbStorage storage)
            : base(CorporateEntities.ShareCategory, storage)
        {
        }
    }
}
