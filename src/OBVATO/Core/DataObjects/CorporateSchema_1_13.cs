using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.13 of the "corporate" schema, after 1.12. Its tables and script come from
    /// DACorporateSchema_1_13.
    /// </summary>
    public sealed class CorporateSchema_1_13 : Schema
    {
        public const string c_name = "corporate";

        public CorporateSchema_1_13()
            : base(c_name)
        {
            AddParent("CorporateSchema_1_12");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_13(storage);
        }
    }
}
