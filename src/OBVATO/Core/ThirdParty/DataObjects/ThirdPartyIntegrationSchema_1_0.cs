using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.DataAccess;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "third_party" schema: the table of the requests made to outside
    /// services (DAThirdPartyIntegrationSchema_1_0).
    /// </summary>
    public sealed class ThirdPartyIntegrationSchema_1_0 : Schema
    {
        public const string c_name = "third_party";

        public ThirdPartyIntegrationSchema_1_0()
            : base(c_name)
        {
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAThirdPartyIntegrationSchema_1_0(storage);
        }
    }
}
