using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.39 of the "business" schema, after 1.38. Its tables and script come from
    /// DABusinessSchema_1_39.
    /// </summary>
    public sealed class BusinessSchema_1_39 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_39()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_38");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_39(storage);
        }
    }
}
