using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a jurisdiction: one row of its table per object.
    /// </summary>
    internal class DAJurisdiction : DataAccessBase
    {
        public DAJurisdiction(DbStorage storage)
            : base(MatterEntity.Jurisdiction, storage)
        {
        }
    }
}
