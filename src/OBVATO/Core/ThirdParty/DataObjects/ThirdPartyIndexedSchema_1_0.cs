using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.DataAccess;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Version 1.0 of the request list schema (DAThirdPartyIndexedSchema_1_0); it comes after the
    /// requests' own schema.
    /// </summary>
    public sealed class ThirdPartyIndexedSchema_1_0 : Schema
    {
        public const string c_name = "third_party_indexed";

        public ThirdPartyIndexedSchema_1_0()
            : base(c_name)
        {
            AddDependency("ThirdPartyIntegrationSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAThirdPartyIndexedSchema_1_0(storage);
        }
    }
}
