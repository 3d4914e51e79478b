using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a note attached to an object: one row of its table per object.
    /// </summary>
    internal class DANote : DataAccessBase
    {
        public DANote(DbStorage storage)
            : base(BusinessEntity.Note, storage)
        {
        }
    }
}
