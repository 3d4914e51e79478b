using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.7 of the "corporate" schema, after 1.6. Its tables and script come from
    /// DACorporateSchema_1_7.
    /// </summary>
    public sealed class CorporateSchema_1_7 : Schema
    {
        public const string c_name = "corporate";

        public CorporateSchema_1_7()
            : base(c_name)
        {
            AddParent("CorporateSchema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_7(storage);
        }
    }
}
