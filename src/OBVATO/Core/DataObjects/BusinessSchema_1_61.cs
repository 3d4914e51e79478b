using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.61 of the "business" schema, after 1.60. Its tables and script come from
    /// DABusinessSchema_1_61.
    /// </summary>
    public sealed class BusinessSchema_1_61 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_61()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_60");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_61(storage);
        }
    }
}
