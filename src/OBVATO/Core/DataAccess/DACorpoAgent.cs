using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an agent of the corporate records: one row of its table per object.
    /// </summary>
    internal class DACorpoAgent : DataAccessBase
    {
        public DACorpoAgent(DbStorage storage)
            : base(CorporateEntities.CorpoAgent, storage)
        {
        }
    }
}
