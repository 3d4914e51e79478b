using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.4 of the "corporate" schema, after 1.3. Its tables and script come from
    /// DACorporateSchema_1_4.
    /// </summary>
    public sealed class CorporateSchema_1_4 : Schema
    {
        public const string c_name = "corporate";

        public CorporateSchema_1_4()
            : base(c_name)
        {
            AddParent("CorporateSchema_1_3");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DACorporateSchema_1_4(storage);
        }
    }
}
