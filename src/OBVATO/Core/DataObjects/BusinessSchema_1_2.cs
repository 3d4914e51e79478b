using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.2 of the "business" schema, after 1.1. Its tables and script come from
    /// DABusinessSchema_1_2.
    /// </summary>
    public sealed class BusinessSchema_1_2 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_2()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_1");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_2(storage);
        }
    }
}
