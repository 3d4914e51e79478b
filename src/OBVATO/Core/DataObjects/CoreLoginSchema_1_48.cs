using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.48 of the "core_login" schema, after 1.47. Its tables and script come from
    /// DACoreLoginSchema_1_48.
    /// </summary>
    public sealed class CoreLoginSchema_1_48 : Schema
    {
        public const string c_name = "core_login";

        public CoreLoginSchema_1_48()
            : base(c_name)
        {
            AddParent("CoreLoginSchema_1_47");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_1_48(storage);
        }
    }
}
