using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.17 of the "corporate" schema, after 1.16. Its tables and script come from
    /// DACorporateSchema_1_17.
    /// </summary>
    public sealed class CorporateSchema_1_17 : Schema
    {
        public const string c_name = "corporate";

        public CorporateSchema_1_17()
            : base(c_name)
        {
            AddParent("CorporateSchema_1_16");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_17(storage);
        }
    }
}
