using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an application environment: one row of its multi-entities table per object.
    /// </summary>
    public class DAAppEnvironment : DataAccessBase
    {
        public DAAppEnvironment(DbStorage storage)
            : base(MultiEntitiesEnum.AppEnvironment, storage)
        {
        }
    }
}
