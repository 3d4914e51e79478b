using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.1 of the "business" schema, after 1.0. Its tables and script come from
    /// DABusinessSchema_1_1.
    /// </summary>
    public sealed class BusinessSchema_1_1 : Schema
    {
        public const string c_name = "business";

        public BusinessSchema_1_1()
            : base(c_name)
        {
            AddParent("BusinessSchema_1_0");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DABusinessSchema_1_1(storage);
        }
    }
}
