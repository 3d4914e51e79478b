using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "services" schema, after 1.0. Its tables and script come from
    /// DAServicesSchema_1_1.
    /// </summary>
    public sealed class ServicesSchema_1_1 : Schema
    {
        public const string c_name = "services";

        public ServicesSchema_1_1()
            : base(c_name)
        {
            AddParent("ServicesSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAServicesSchema_1_1(storage);
        }
    }
}
