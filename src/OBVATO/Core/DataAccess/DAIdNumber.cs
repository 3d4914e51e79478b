using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an identification number of an actor: one row of its table per object.
    /// </summary>
    internal class DAIdNumber : DataAccessBase
    {
        public DAIdNumber(DbStorage storage)
            : base(BusinessEntity.IdNumber, storage)
        {
        }
    }
}
