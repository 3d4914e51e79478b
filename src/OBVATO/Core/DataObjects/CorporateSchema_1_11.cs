using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.11 of the "corporate" schema, after 1.10. Its tables and script come from
    /// DACorporateSchema_1_11.
    /// </summary>
    public sealed class CorporateSchema_1_11 : Schema
    {
        public const string c_name = "corporate";

        public CorporateSchema_1_11()
            : base(c_name)
        {
            AddParent("CorporateSchema_1_10");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_11(storage);
        }
    }
}
