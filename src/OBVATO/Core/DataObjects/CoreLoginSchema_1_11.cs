using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.11 of the "core_login" schema, after 1.10. Its tables and script come from
    /// DACoreLoginSchema_1_11.
    /// </summary>
    public sealed class CoreLoginSchema_1_11 : Schema
    {
        public const string c_name = "core_login";

        public CoreLoginSchema_1_11()
            : base(c_name)
        {
            AddParent("CoreLoginSchema_1_10");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_1_11(storage);
        }
    }
}
