using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the "core_login" schema, the first one. Its tables and script come from
    /// DACoreLoginSchema_1_0.
    /// </summary>
    public sealed class CoreLoginSchema_1_0 : Schema
    {
        public const string c_name = "core_login";

        public CoreLoginSchema_1_0()
            : base(c_name)
        {
            // The first version has no parent.
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_1_0(storage);
        }
    }
}
