using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.14 of the "core_login" schema, after 1.13. Its tables and script come from
    /// DACoreLoginSchema_1_14.
    /// </summary>
    public sealed class CoreLoginSchema_1_14 : Schema
    {
        public const string c_name = "core_login";

        public CoreLoginSchema_1_14()
            : base(c_name)
        {
            AddParent("CoreLoginSchema_1_13");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_1_14(storage);
        }
    }
}
