using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.40 of the "core_login" schema, after 1.39. Its tables and script come from
    /// DACoreLoginSchema_1_40.
    /// </summary>
    public sealed class CoreLoginSchema_1_40 : Schema
    {
        public const string c_name = "core_login";

        public CoreLoginSchema_1_40()
            : base(c_name)
        {
            AddParent("CoreLoginSchema_1_39");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_1_40(storage);
        }
    }
}
