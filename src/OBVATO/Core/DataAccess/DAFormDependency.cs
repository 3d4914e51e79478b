using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a dependency between forms: one row of its table per object.
    /// </summary>
    internal class DAFormDependency : DataAccessBase
    {
        public DAFormDependency(DbStorage storage)
            : base(BusinessEntity.FormDependency, storage)
        {
        }
    }
}
