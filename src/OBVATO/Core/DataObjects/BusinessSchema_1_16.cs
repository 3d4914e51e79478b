using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.16 of the "business" schema, after 1.15. Its tables and script come from
    /// DABusinessSchema_1_16.
    /// </summary>
    public sealed class BusinessSchema_1_16 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_16()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_15");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_16(storage);
        }
    }
}
