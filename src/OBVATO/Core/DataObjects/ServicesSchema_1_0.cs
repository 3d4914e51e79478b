using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "services" schema, the first one. Its tables and script come from
    /// DAServicesSchema_1_0.
    /// </summary>
    public sealed class ServicesSchema_1_0 : Schema
    {
        public const string c_name = "services";

        public ServicesSchema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAServicesSchema_1_0(storage);
        }
    }
}
