using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an infrastructure: one row of its multi-entities table per object.
    /// </summary>
    public class DAInfra : DataAccessBase
    {
        public DAInfra(DbStorage storage)
            : base(MultiEntitiesEnum.Infra, storage)
        {
        }
    }
}
