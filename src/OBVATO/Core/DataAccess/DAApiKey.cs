using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an user's api key: one row of its multi-entities table per object.
    /// </summary>
    public class DAApiKey : DataAccessBase
    {
        public DAApiKey(DbStorage storage)
            : base(MultiEntitiesEnum.ApiKey, storage)
        {
        }
    }
}
