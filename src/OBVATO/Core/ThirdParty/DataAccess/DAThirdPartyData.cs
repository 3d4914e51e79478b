using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Core.ThirdParty.DataAccess
{
    /// <summary>
    /// Data access of the requests (third_party.data).
    /// </summary>
    internal class DAThirdPartyData : DataAccessBase
    {
        public DAThirdPartyData(DbStorage storage)
            : base(ThirdPartyEntity.ThirdPartyData, storage)
        {
        }
    }
}
