using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an incorporator: one row of its table per object.
    /// </summary>
    internal class DAIncorporator : DataAccessBase
    {
        public DAIncorporator(DbStorage storage)
            : base(CorporateEntities.Incorporator, storage)
        {
        }
    }
}
