using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a judicial district: one row of its table per object.
    /// </summary>
    internal class DAJudicialDistrict : DataAccessBase
    {
        public DAJudicialDistrict(DbStorage storage)
            : base(MatterEntity.JudicialDistrict, storage)
        {
        }
    }
}
