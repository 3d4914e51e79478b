using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.18 of the "business" schema, after 1.17. Its tables and script come from
    /// DABusinessSchema_1_18.
    /// </summary>
    public sealed class BusinessSchema_1_18 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_18()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_17");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_18(storage);
        }
    }
}
