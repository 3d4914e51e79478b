using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.8 of the "corporate" schema, after 1.7. Its tables and script come from
    /// DACorporateSchema_1_8.
    /// </summary>
    public sealed class CorporateSchema_1_8 : Schema
    {
        public const string c_name = "corporate";

        public CorporateSchema_1_8()
            : base(c_name)
        {
            AddParent("CorporateSchema_1_7");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_8(storage);
        }
    }
}
