using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.14 of the "business" schema, after 1.13. Its tables and script come from
    /// DABusinessSchema_1_14.
    /// </summary>
    public sealed class BusinessSchema_1_14 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_14()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_13");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_14(storage);
        }
    }
}
