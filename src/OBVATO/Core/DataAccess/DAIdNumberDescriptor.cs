using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a kind of identification number: one row of its table per object.
    /// </summary>
    internal class DAIdNumberDescriptor : DataAccessBase
    {
        public DAIdNumberDescriptor(DbStorage storage)
            : base(BusinessEntity.IdNumberDescriptor, storage)
        {
        }
    }
}
