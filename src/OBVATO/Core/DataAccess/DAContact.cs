using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a contact of an actor: one row of its table per object.
    /// </summary>
    internal class DAContact : DataAccessBase
    {
        public DAContact(DbStorage storage)
            : base(BusinessEntity.Contact, storage)
        {
        }
    }
}
