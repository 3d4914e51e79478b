using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.38 of the "business" schema, after 1.37. Its tables and script come from
    /// DABusinessSchema_1_38.
    /// </summary>
    public sealed class BusinessSchema_1_38 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_38()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_37");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_38(storage);
        }
    }
}
