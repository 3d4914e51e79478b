using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.15 of the "business" schema, after 1.14. Its tables and script come from
    /// DABusinessSchema_1_15.
    /// </summary>
    public sealed class BusinessSchema_1_15 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_15()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_14");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_15(storage);
        }
    }
}
