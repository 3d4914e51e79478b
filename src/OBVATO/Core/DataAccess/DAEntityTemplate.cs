using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an entity template: one row of its multi-entities table per object.
    /// </summary>
    public class DAEntityTemplate : DataAccessBase
    {
        public DAEntityTemplate(DbStorage storage)
            : base(MultiEntitiesEnum.EntityTemplate, storage)
        {
        }
    }
}
