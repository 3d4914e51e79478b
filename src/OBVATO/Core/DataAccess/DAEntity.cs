using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an entity (a firm's database): one row of its multi-entities table per object.
    /// </summary>
    public class DAEntity : DataAccessBase
    {
        public DAEntity(DbStorage storage)
            : base(MultiEntitiesEnum.Entity, storage)
        {
        }
    }
}
