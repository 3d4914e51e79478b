using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an employee: one row of its table per object.
    /// </summary>
    internal class DAEmployee : DataAccessBase
    {
        public DAEmployee(DbStorage storage)
            : base(BusinessEntity.Employee, storage)
        {
        }
    }
}
