using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.23 of the "core_login" schema, after 1.22. Its tables and script come from
    /// DACoreLoginSchema_1_23.
    /// </summary>
    public sealed class CoreLoginSchema_1_23 : Schema
    {
        public const string c_name = "core_login";

        public CoreLoginSchema_1_23()
            : base(c_name)
        {
            AddParent("CoreLoginSchema_1_22");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_1_23(storage);
        }
    }
}
