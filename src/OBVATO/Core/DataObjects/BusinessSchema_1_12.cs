using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.12 of the "business" schema, after 1.11. Its tables and script come from
    /// DABusinessSchema_1_12.
    /// </summary>
    public sealed class BusinessSchema_1_12 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_12()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_11");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_12(storage);
        }
    }
}
