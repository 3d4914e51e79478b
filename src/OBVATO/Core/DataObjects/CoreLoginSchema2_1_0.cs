using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.0 of the second login schema ("core_login\2"): the support flag of the logins
    /// (business.user_login.is_support). It comes after the first login schema's last version, 1.54.
    /// Its tables and script come from DACoreLoginSchema_2_1_0.
    /// </summary>
    public sealed class CoreLoginSchema2_1_0 : Schema
    {
        public CoreLoginSchema2_1_0()
            : base(DACoreLoginSchema_2_1_0.c_name)
        {
            AddParent("CoreLoginSchema_1_54");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACoreLoginSchema_2_1_0(storage);
        }
    }
}
