using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.7 of the "business" schema, after 1.6. Its tables and script come from
    /// DABusinessSchema_1_7.
    /// </summary>
    public sealed class BusinessSchema_1_7 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_7()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_7(storage);
        }
    }
}
