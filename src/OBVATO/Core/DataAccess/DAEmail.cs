using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an email address of an actor: one row of its table per object.
    /// </summary>
    internal class DAEmail : DataAccessBase
    {
        public DAEmail(DbStorage storage)
            : base(BusinessEntity.Email, storage)
        {
        }
    }
}
