using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.19 of the "business" schema, after 1.18. Its tables and script come from
    /// DABusinessSchema_1_19.
    /// </summary>
    public sealed class BusinessSchema_1_19 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_19()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_18");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_19(storage);
        }
    }
}
