using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the corporate information of an organisation: one row of its table per object.
    /// </summary>
    internal class DACorporationInfo : DataAccessBase
    {
        public DACorporationInfo(DbStorage storage)
            : base(CorporateEntities.CorporationInfo, storage)
        {
        }
    }
}
