using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.62 of the "business" schema, after 1.61. Its tables and script come from
    /// DABusinessSchema_1_62.
    /// </summary>
    public sealed class BusinessSchema_1_62 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_62()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_61");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_62(storage);
        }
    }
}
